/*
 * Model holding a single string value, keyed by a new GUID string Id.
 */
using System;

namespace TvPlay001.Models
{
    public class Senha
    {
        public Senha()
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        public string value { get; set; }
    }
}
