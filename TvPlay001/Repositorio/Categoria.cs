/*
 * Reads, clears and bulk-loads the Category collection in the local LiteDB file. Each method opens
 * its own connection and disposes it before returning, so no connection state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
	public class Categoria : IRepositorio<Category>
	{
		public List<Category> FindAll()
		{
			using(var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var result = db.GetCollection<Category>().FindAll();
				// LiteDB returns the documents unordered here; they are sorted by Name in memory,
				// and ToList runs before the database is disposed.
				return result.OrderBy(m => m.Name).ToList();
			}
		}
		public void DeleteAll()
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Category>();
				// ToList reads every document first, so the deletes do not run while the query is
				// still being enumerated.
				foreach (var item in col.FindAll().ToList())
					col.Delete(item.Id);
			}
		}
		public void InsertAll(List<Category> entities)
		{
			using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
			{
				var col = db.GetCollection<Category>();
				col.Insert(entities);
			}
		}
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
