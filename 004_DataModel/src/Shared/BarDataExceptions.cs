/*
 * Defines four exception types that take only a message. All derive directly from Exception rather
 * than from one another, so catching BarDataException does not catch the other three.
 */
using System;

namespace Shared
{
    public class BarDataException : Exception
    {
        public BarDataException(string msg) : base(msg)
        {
        }
    }

    public class BarDataMissingException : Exception
    {
        public BarDataMissingException(string msg) : base(msg)
        {
        }
    }

    public class BarDataOfflineException : Exception
    {
        public BarDataOfflineException(string msg) : base(msg)
        {
        }
    }

    public class BarDataNoConnectionException : Exception
    {
        public BarDataNoConnectionException(string msg) : base(msg)
        {
        }
    }
}
