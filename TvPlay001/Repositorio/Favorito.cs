/*
 * Stores the user's favourites in the local LiteDB file, and each call opens and disposes its own
 * connection. FindAll returns them sorted by Name. FindName and FindId return the first match or
 * null. Insert adds an entity, and Delete removes the one with the given entity's Id, so that Id
 * must match a stored document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class Favorito : IRepositorio<Models.Favorito>
	{
        public List<Models.Favorito> FindAll()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var result = db.GetCollection<Models.Favorito>().FindAll();
				return result.OrderBy(m => m.Name).ToList();
			}
		}

		public Models.Favorito FindName(string value)
        {
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
                var col = db.GetCollection<Models.Favorito>();
                // The video page finds a video's favourite through this method, matching on the
                // video's name rather than on an Id.
                return col.FindOne(m => m.Name == value);
			}
        }

		public Models.Favorito FindId(string value)
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Models.Favorito>();
				return col.FindOne(m => m.Id == value);
			}
		}

		public void Insert(Models.Favorito value)
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Models.Favorito>();
                col.Insert(value);
			}
		}

		public void Delete(Models.Favorito value)
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Models.Favorito>();
                col.Delete(value.Id);
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
