/*
 * Data row for one madahi item stored through SQLite, keyed by Id; Preserve(AllMembers) keeps
 * every property from being stripped by the Android linker.
 */
using System;
using Android.Runtime;

namespace Syberex.DataAccess.Models
{
    [Preserve(AllMembers = true)]
    public class Madahi
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public string Title { get; set; }

        public string Comment { get; set; }

        public int CategoryId { get; set; }

        public int MadahId { get; set; }

        public string Duration { get; set; }

        public DateTime CreationDate { get; set; }

        public string FileName { get; set; }
    }
}
