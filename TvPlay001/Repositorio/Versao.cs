/*
 * Stores and reads version records in the local LiteDB file, and opens and closes the database on
 * each call. Count and First show whether a record is stored yet, and Update changes that record
 * in place.
 */
using LiteDB;
using System;
using System.Linq;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class Versao : IRepositorio<Models.Versao>
    {
        public int Count()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                return db.GetCollection<Models.Versao>().Count();
            }
        }

        public Models.Versao First()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // Returns whichever record FindAll yields first, or null when the collection is
                // empty.
                return db.GetCollection<Models.Versao>().FindAll().FirstOrDefault();
            }
        }

        public void Update(Models.Versao entity)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                // Update matches on the entity's Id, and its bool result is not used.
                db.GetCollection<Models.Versao>().Update(entity);
            }
        }

        public void Insert(Models.Versao entity)
        {
            // Any exception from opening the file or inserting is caught and discarded, so the
            // caller gets no sign of a failed insert.
            try
            {
                using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
                {
                    db.GetCollection<Models.Versao>().Insert(entity);
                }
            }
            catch
            {

            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
