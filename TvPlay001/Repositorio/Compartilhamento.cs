/*
 * Keeps one Compartilhamento record in the local LiteDB file. FindOne returns the first stored
 * document, or null when the collection is empty, Update writes a changed entity back, and Insert
 * adds one. Each call uses its own short-lived connection.
 */
using System;
using System.Linq;
using LiteDB;
using TvPlay001.Classes;
using TvPlay001.Models;

namespace TvPlay001.Repositorio
{
    public class Compartilhamento : IRepositorio<Models.Compartilhamento>
    {
        public Models.Compartilhamento FindOne()
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var result = db.GetCollection<Models.Compartilhamento>().FindAll();
                return result.FirstOrDefault();
            }
        }

        public void Update(Models.Compartilhamento entity)
        {
            using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
            {
                var col = db.GetCollection<Models.Compartilhamento>();
                col.Update(entity);
            }
        }

        public void Insert(Models.Compartilhamento entity)
        {
            // Any exception from opening the database or inserting is caught and discarded, so a
            // caller cannot tell whether the insert happened.
            try
            {
                using (var db = new LiteDatabase(Configurar.LocalLiteDBPath))
                {
                    var col = db.GetCollection<Models.Compartilhamento>();
                    col.Insert(entity);
                }
            } catch { }
		}

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
