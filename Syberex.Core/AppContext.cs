/*
 * Exposes one static, settable Madah list that every part of the code shares.
 */
using System.Collections.Generic;
using Syberex.DataAccess.Models;

namespace Syberex.Core
{
    public class  AppContext
    {
        public AppContext()
        {
        }

        public static IList<Madah> Parents { get; set; }
    }
}
