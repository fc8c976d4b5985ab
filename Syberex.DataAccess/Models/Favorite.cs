/*
 * Stores a favorited content id as the SQLite primary key, so each content appears at most once,
 * along with when it was inserted.
 */
using System;
using SQLite;

namespace Syberex.DataAccess.Models
{

    public class Favorite
    {
        public Favorite()
        {
        }

        [PrimaryKey]
        public int ContentId { get; set; }

        public DateTime InsertionDate { get; set; }
    }
}
