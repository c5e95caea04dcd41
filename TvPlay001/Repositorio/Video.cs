/*
 * Reads and replaces Video records in the local LiteDB file at Configurar.LocalLiteDBPath. Each
 * method opens the database and disposes it before returning, so no state is held between calls.
 * Find returns every video for one TvgId sorted by Name, and First returns a single video by Name.
 * DeleteAll followed by InsertAll replaces the whole stored set.
 */
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class Video : IRepositorio<Models.Video>
    {
        public List<Models.Video> Find(string tvgId)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // LiteDB compares strings without regard to case, so TvgId matches in any case.
                var items = db.GetCollection<Models.Video>().Find(m => m.TvgId.Equals(tvgId));
                // Sorting by Name is done in memory after the database filter.
                return items.OrderBy(m => m.Name).ToList();
            }
        }

        public Models.Video First(string name)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // Returns the first video with this Name, in any case, or null when none match.
                return db.GetCollection<Models.Video>().Find(m => m.Name.Equals(name)).FirstOrDefault();
            }
        }

        public void DeleteAll()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var col = db.GetCollection<Models.Video>();
                // Copying to a list first keeps the deletes from changing the collection while it
                // is being read.
                var items = col.FindAll().ToList();

                foreach (var item in items)
                {
                    // Records are removed one at a time, each by its Id.
                    col.Delete(item.Id);
                }
            }
        }

        public void InsertAll(List<Models.Video> entities)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var col = db.GetCollection<Models.Video>();
                // All entities are inserted in one call.
                col.Insert(entities);
            }
        }


        public void Dispose()
        {
            // No connection is kept open, so there is nothing to release here.
            GC.SuppressFinalize(this);
        }


    }
}
