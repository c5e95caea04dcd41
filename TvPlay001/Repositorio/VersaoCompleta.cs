/*
 * Reads, inserts and updates one flag record in the local LiteDB file, opening and disposing a
 * database on Configurar.LocalLiteDBPath for each call. First loads the record by its fixed Id and
 * copies its Ativo value into Configurar.VersaoCompleta.
 */
using LiteDB;
using System;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class VersaoCompleta : IRepositorio<Models.VersaoCompleta>
    {
        public Models.VersaoCompleta First()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                try
                {
                    // The flag lives in one document with this fixed Id; inserts must use the same
                    // Id for it to be found.
                    var found = db.GetCollection<Models.VersaoCompleta>().FindOne(m => m.Id == "0842149A-21E2-42B8-B11B-EEB8DCBE48AA");
                    // Reading also refreshes Configurar.VersaoCompleta as a side effect.
                    Configurar.VersaoCompleta = found.Ativo;
                    return found;
                }
                catch (Exception)
                {
                    // With no matching document, found is null, so reading Ativo throws; that
                    // lands here, returns null and leaves Configurar.VersaoCompleta unchanged.
                    return null;
                }

            }
        }

        public void Insert(Models.VersaoCompleta entity)
        {
            try
            {
                using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
                {
                    // Errors here are discarded, so callers get no signal when the insert fails.
                    db.GetCollection<Models.VersaoCompleta>().Insert(entity);
                }
            }
            catch
            {

            }
        }

        public void Update(Models.VersaoCompleta entity)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // LiteDB's Update returns false when no document has this Id, and that result is
                // ignored here.
                db.GetCollection<Models.VersaoCompleta>().Update(entity);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
