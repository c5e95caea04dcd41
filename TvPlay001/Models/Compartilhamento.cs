/*
 * Model for a share record that gets a fresh GUID string Id on construction and holds a count and
 * a viewing time.
 */
using System;

namespace TvPlay001.Models
{
    public class Compartilhamento
    {
        public Compartilhamento()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public int Quantidade { get; set; }

        public DateTime Visualizou { get; set; }
    }
}
