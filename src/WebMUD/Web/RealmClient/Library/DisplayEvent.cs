/*
 * Pairs a realm event with an optional time, which may be null.
 */
using System;
using WebMUD.Core.Shared;

namespace WebMUD.Web.RealmClient.Library
{
    public class DisplayEvent
    {
        public RealmEvent RealmEvent { get; set; }
        public DateTime? EventDateTime { get; set; }
    }
}
