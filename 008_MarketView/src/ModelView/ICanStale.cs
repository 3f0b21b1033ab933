/*
 * Contract for objects with a settable stale flag and (Id, Date) update tuples.
 */
using System;
using System.Xml.Serialization;

namespace ModelView
{
    public interface ICanStale
    {
        bool IsStale { get; set; }
        (long Id, DateTime Date)[] LastUpdateInfo { get; }
    }
}
