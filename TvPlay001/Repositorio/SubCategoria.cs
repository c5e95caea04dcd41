/*
 * Reads and replaces SubCategory records in the local LiteDB file at Configurar.LocalLiteDBPath.
 * Every method opens its own database for the call and disposes it before returning, so the class
 * has no fields and nothing is shared between calls. Query results are sorted by Name in memory
 * after the database filter has run. DeleteAll followed by InsertAll replaces the whole stored
 * set.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class SubCategoria : IRepositorio<SubCategory>
    {
        public List<SubCategory> Find(string filtro)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // Both sides are uppercased, so the filter is a substring match in any case:
                // "ação" finds "Ação e Aventura".
                var items = db.GetCollection<SubCategory>().Find(m => m.Name.ToUpper().Contains(filtro.ToUpper()));
                // Sorting happens in memory on the matched items, not in the database.
                return items.OrderBy(m => m.Name).ToList();
            }
        }

        public List<SubCategory> FindAll(string idCategoria)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // Only whole matches on Category are returned, in any case.
                var items = db.GetCollection<SubCategory>().Find(m => m.Category.Equals(idCategoria));
                return items.OrderBy(m => m.Name).ToList();
            }
        }

        public SubCategory First(string name)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                return db.GetCollection<SubCategory>().Find(m => m.Name.Equals(name)).FirstOrDefault();
            }
        }

        public void DeleteAll()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var col = db.GetCollection<SubCategory>();
                // The records are copied into a list first, so deleting does not change the
                // collection while it is being read.
                var items = col.FindAll().ToList();

                foreach (var item in items)
                {
                    col.Delete(item.Id);
                }
            }
        }

        public void InsertAll(List<SubCategory> entities)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var col = db.GetCollection<SubCategory>();
                // The whole list is inserted in one call; an empty list inserts nothing.
                col.Insert(entities);
            }
        }

        public void Dispose()
        {
            // Only finalization is suppressed, since there is no connection left open to release.
            GC.SuppressFinalize(this);
        }
    }
}
