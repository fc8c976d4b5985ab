using System;

namespace Torrorex.DataAccess.Models
{
    public interface IParent
    {/// <summary>
     /// شماره گروه
     /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Nullable, so null stands for a group that has no recorded visit.
        /// </summary>
        DateTime? LastVisitDateTime { get; set; }

        /// <summary>
        /// نام گروه
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// رنگ اصلی تصویر گروه
        /// </summary>
        string ExtractedColor { get; set; }
    }
}
