/*
 * Holds the Senha record in the local LiteDB file. Find returns the first stored document, or null
 * when none exists, and Insert adds another, each on its own short-lived connection.
 */
using System;
using System.Linq;
using LiteDB;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class Senha : IRepositorio<Models.Senha>
    {
        public Models.Senha Find()
        {
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
                var result = db.GetCollection<Models.Senha>().FindAll();
				return result.FirstOrDefault();
			}
        }

		public void Insert(Models.Senha value)
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Models.Senha>();
				col.Insert(value);
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
    }
}
