/*
 * Settings fetched by InitVersao and copied into Configurar.Versao. The repository's first record
 * stands in for them when the server can't be reached. Every instance gets the same fixed Id from
 * its constructor. User arrives encoded and ListaPlayerExterno arrives as JSON text, and
 * InitVersao decodes and parses both. VersaoCompleta is a separate keyed record with its own fixed
 * Id and an Ativo flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TvPlay001.Models
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class Versao : IDisposable
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Message { get; set; }
        public string Toast { get; set; }
        public int VersaoApp { get; set; }
        public int VersaoLista { get; set; }
        public int VersaoListaFilme { get; set; }
        public int VersaoListaSerie { get; set; }
        public bool Force { get; set; }
        public string URL { get; set; }
        public string URLAPK { get; set; }
        public string URLSite { get; set; }
        public string Contato { get; set; }
        public string Lista { get; set; }
        public string URLListaTV { get; set; }
        public string URLListaTVCompleta { get; set; }
        public string URLListaFilme { get; set; }
        public string URLListaSerie { get; set; }
        public string URLListaTemp { get; set; }
        public string User { get; set; }
        public string ListaPlayerExterno { get; set; }
        public bool HabilitarCompartilhamento { get; set; }
        public bool HabilitarPlayerExterno { get; set; }
        public bool Reward1 { get; set; }
        public bool Reward2 { get; set; }
        public bool PedirCodigoAcesso { get; set; }
        public string CodigoAcesso { get; set; }
        /// <summary>
        /// Marked NotMapped, so mappers that honor this attribute leave Server out of storage.
        /// InitVersao still copies it from the server response.
        /// </summary>
        [NotMapped]
        public string Server { get; set; }
        public Versao()
        {
            Id = "BD11C305-3AD2-4DFE-AA08-C2FB8A4CA1D2";
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class VersaoCompleta
    {
        public VersaoCompleta()
        {
            Id = "0842149A-21E2-42B8-B11B-EEB8DCBE48AA";
        }

        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public bool Ativo { get; set; }
    }
}
