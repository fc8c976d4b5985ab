using System;
using SQLite.Net.Attributes;

namespace Syberex.DataAccess.Models
{

    public class Favorite
    {
        public Favorite()
        {
        }

        /// <summary>
        /// ContentId is the primary key, so a second favourite for the same content cannot be
        /// stored.
        /// </summary>
        [PrimaryKey]
        public int ContentId { get; set; }

        public DateTime InsertionDate { get; set; }
    }
}
