/*
 * Keeps a visible window over a sorted list of bar timestamps and moves it through the data. Each
 * move first shifts the requested bounds (_beginRequested/_endRequested), which may fall outside
 * the data or between bars. SetBeginFromBeginRequested and SetEndFromEndRequested then snap those
 * bounds to the actual window (_begin/_end). They step by one bar length until they reach a listed
 * timestamp. Up/Down move the window one bar at a time, and PageUp/PageDown move it by a whole
 * span using SetSpan. Every constructor stores the step and range kind before calling Initialize,
 * because Initialize reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace ModelView.Helpers
{
    public class DataRange
    {
        public DataRange(IList<DateTime> dateTimes, BarDuration duration, BarRange dataRangeType)
        {
            // Fails fast when BarHelper rejects this duration for this range kind, before any
            // fields are set.
            if (!BarHelper.IsBarRangeValid(duration, dataRangeType))
            {
                throw new ArgumentException(
                    string.Format("Unsupported BarDuration for BarRange. BarDuration: {0}. BarRange: {1}.",
                        duration, dataRangeType));
            }

            _duration = duration;
            _timeSpan = BarHelper.GetDurationTime(duration);
            _dataRangeType = dataRangeType;

            Initialize(dateTimes);
        }

        public DataRange(IList<DateTime> dateTimes, BarDuration duration, DateTime begin,
            DateTime end)
        {
            _dataRangeType = BarRange.Custom;
            _duration = duration;
            _timeSpan = BarHelper.GetDurationTime(duration);
            _beginRequested = begin;
            _endRequested = end;
            // The span counts both endpoint bars: begin 10:00 and end 14:00 with a 1h step give
            // 5h. Initialize recomputes it after clamping.
            _desiredSpan = end.Subtract(begin).Add(_timeSpan);

            Initialize(dateTimes);
        }

        public DataRange(IList<DateTime> dateTimes, BarDuration duration, int periods)
        {
            _dataRangeType = BarRange.Custom;
            _duration = duration;
            _timeSpan = BarHelper.GetDurationTime(duration);
            // Last() runs before Initialize checks the list, so an empty or null list throws from
            // LINQ here instead of Initialize's ArgumentException.
            _endRequested = dateTimes.Last();

            // Adds the step periods times; periods of zero or less leaves the span at zero. With
            // last 14:00, a 1h step and 4 periods, begin is 10:00. Initialize then widens the span
            // to 5h because it counts both endpoints.
            _desiredSpan = new TimeSpan(0);
            for (int i = 0; i < periods; i++)
            {
                _desiredSpan = _desiredSpan.Add(_timeSpan);
            }

            _beginRequested = _endRequested.Subtract(_desiredSpan);

            Initialize(dateTimes);
        }

        /// <summary>
        /// First and Last are the outer timestamps of the list. Requested and snapped bounds are
        /// clamped to them.
        /// </summary>
        public DateTime First { get { return _first; } }

        public DateTime Last { get { return _last; } }

        public DateTime BeginRequested { get { return _beginRequested; } }

        public DateTime EndRequested { get { return _endRequested; } }

        public DateTime Begin { get { return _begin; } }

        public DateTime End { get { return _end; } }

        public void Up()
        {
            // Stops at the data's end. _endRequested can only equal _last if it stays on the step
            // grid that runs from _last.
            if (_endRequested == _last) { return; }

            _endRequested = _endRequested.Add(_timeSpan);

            // _end moves only when the new end is a listed timestamp, so a gap leaves _end behind
            // while _endRequested advances.
            if (IsValid(_endRequested)) { _end = _endRequested; }

            _beginRequested = _beginRequested.Add(_timeSpan);
            // Begin is capped at _end and walks forward to the first listed time. If nothing
            // between them is listed, it reaches _end and stops there.
            _begin = _beginRequested < _end ? _beginRequested : _end;
            while (_begin < _end)
            {
                if (IsValid(_begin)) { break; }

                _begin = _begin.Add(_timeSpan);
            }
        }

        public void Down()
        {
            // Mirror of Up: shifts both requested bounds back one step, then snaps _end downward
            // no further than _begin.
            if (_beginRequested == _first) { return; }

            _beginRequested = _beginRequested.Subtract(_timeSpan);
            if (IsValid(_beginRequested)) { _begin = _beginRequested; }

            _endRequested = _endRequested.Subtract(_timeSpan);
            _end = _endRequested > _begin ? _endRequested : _begin;
            while (_end > _begin)
            {
                if (IsValid(_end)) { break; }

                _end = _end.Subtract(_timeSpan);
            }
        }

        public void PageUp()
        {
            // Shifts by one page. If that runs past the data, the window is rebuilt to end at
            // _last instead.
            SetSpan(DataRange.PageDirection.Forward);

            if (_endRequested > _last)
            {
                // Starts one step past _last so that, after the backward page, begin lands one
                // step after the page start. Example: a Custom 5h span with a 1h step gives begin
                // last−4h and end last.
                _beginRequested = _last.Add(_timeSpan);
                _endRequested = _beginRequested;

                SetSpan(DataRange.PageDirection.Backward);

                _endRequested = _last;
            }

            SetBeginFromBeginRequested();
            SetEndFromEndRequested();
        }

        public void PageDown()
        {
            // Mirror of PageUp: pages back, and if that runs before _first, the window is rebuilt
            // to start at _first.
            SetSpan(DataRange.PageDirection.Backward);

            if (_beginRequested < _first)
            {
                _beginRequested = _first.Subtract(_timeSpan);
                _endRequested = _beginRequested;

                SetSpan(DataRange.PageDirection.Forward);

                _beginRequested = _first;
            }

            SetBeginFromBeginRequested();
            SetEndFromEndRequested();
        }

        public void Initialize(IList<DateTime> dateTimes)
        {
            // Count() is the LINQ extension here; the list is assumed ordered, since First() and
            // Last() are taken as its bounds.
            if (dateTimes == null || dateTimes.Count() < 1)
            {
                throw new ArgumentException("Date times must be set and valid.");
            }

            _dateTimes = dateTimes;
            _first = dateTimes.First();
            _last = dateTimes.Last();

            if (_dataRangeType == BarRange.Custom)
            {
                // Custom bounds are clamped into [first, last]. The span is then taken from the
                // clamped values, so later pages use the clamped width.
                _beginRequested = _beginRequested >= _first ? _beginRequested : _first;
                _endRequested = _endRequested <= _last ? _endRequested : _last;
                _desiredSpan = _endRequested.Subtract(_beginRequested).Add(_timeSpan);

                SetBeginFromBeginRequested();
                SetEndFromEndRequested();
            }
            else // For all others calculate a begin and end based upon the _last bar and the specified duration
            {
                // For fixed range kinds the window ends at _last and reaches back one range.
                // Example: Hour4 with a 1h step puts begin requested at last−4h+1h, which is four
                // bars.
                _beginRequested = _last;
                _endRequested = _last;
                SetSpan(DataRange.PageDirection.Backward);

                _beginRequested = _beginRequested.Add(_timeSpan);
                _endRequested = _last;

                SetBeginFromBeginRequested();

                // End is set directly because _last is always a listed timestamp.
                _end = _last;
            }
        }

        /// <summary>
        /// Moves both requested bounds by the same amount, so the window width is kept. Custom uses
        /// _desiredSpan; the others use calendar units.
        /// </summary>
        private void SetSpan(DataRange.PageDirection dir)
        {
            bool isForwards = dir == DataRange.PageDirection.Forward;

            // Any BarRange without a case here leaves both bounds unchanged, so paging does
            // nothing for it.
            switch (_dataRangeType)
            {
                case BarRange.Custom:
                    if (isForwards)
                    {
                        _beginRequested = _beginRequested.Add(_desiredSpan);
                        _endRequested = _endRequested.Add(_desiredSpan);
                    }
                    else
                    {
                        _beginRequested = _beginRequested.Subtract(_desiredSpan);
                        _endRequested = _endRequested.Subtract(_desiredSpan);
                    }
                    break;
                case BarRange.Hour1:
                    {
                        int count = isForwards ? +1 : -1;
                        _beginRequested = _beginRequested.AddHours(count);
                        _endRequested = _endRequested.AddHours(count);
                    }
                    break;
                case BarRange.Hour4:
                    {
                        int count = isForwards ? +4 : -4;
                        _beginRequested = _beginRequested.AddHours(count);
                        _endRequested = _endRequested.AddHours(count);
                    }
                    break;
                case BarRange.Hour8:
                    {
                        int count = isForwards ? 8 : -8;
                        _beginRequested = _beginRequested.AddHours(count);
                        _endRequested = _endRequested.AddHours(count);
                    }
                    break;
                case BarRange.Day1:
                    {
                        int count = isForwards ? 1 : -1;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                case BarRange.Day2:
                    {
                        int count = isForwards ? 2 : -2;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                case BarRange.Day3:
                    {
                        int count = isForwards ? 3 : -3;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                case BarRange.Week1:
                    {
                        int count = isForwards ? 7 : -7;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                case BarRange.Week2:
                    {
                        int count = isForwards ? 14 : -14;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                case BarRange.Week3:
                    {
                        int count = isForwards ? 21 : -21;
                        _beginRequested = _beginRequested.AddDays(count);
                        _endRequested = _endRequested.AddDays(count);
                    }
                    break;
                // AddMonths and AddYears clamp to the month's last day, so a bound on the 31st can
                // shift to an earlier day of the month.
                case BarRange.Month1:
                    {
                        int count = isForwards ? 1 : -1;
                        _beginRequested = _beginRequested.AddMonths(count);
                        _endRequested = _endRequested.AddMonths(count);
                    }
                    break;
                case BarRange.Month2:
                    {
                        int count = isForwards ? 2 : -2;
                        _beginRequested = _beginRequested.AddMonths(count);
                        _endRequested = _endRequested.AddMonths(count);
                    }
                    break;
                case BarRange.Month3:
                    {
                        int count = isForwards ? 3 : -3;
                        _beginRequested = _beginRequested.AddMonths(count);
                        _endRequested = _endRequested.AddMonths(count);
                    }
                    break;
                case BarRange.Month6:
                    {
                        int count = isForwards ? 6 : -6;
                        _beginRequested = _beginRequested.AddMonths(count);
                        _endRequested = _endRequested.AddMonths(count);
                    }
                    break;
                case BarRange.Month9:
                    {
                        int count = isForwards ? 9 : -9;
                        _beginRequested = _beginRequested.AddMonths(count);
                        _endRequested = _endRequested.AddMonths(count);
                    }
                    break;
                case BarRange.Year1:
                    {
                        int count = isForwards ? 1 : -1;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
                case BarRange.Year2:
                    {
                        int count = isForwards ? 2 : -2;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
                case BarRange.Year3:
                    {
                        int count = isForwards ? 3 : -3;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
                case BarRange.Year4:
                    {
                        int count = isForwards ? 4 : -4;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
                case BarRange.Year5:
                    {
                        int count = isForwards ? 5 : -5;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
                case BarRange.Year10:
                    {
                        int count = isForwards ? 10 : -10;
                        _beginRequested = _beginRequested.AddYears(count);
                        _endRequested = _endRequested.AddYears(count);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clamps to _first, then walks forward one bar at a time until a listed time is found. The
        /// walk stops once _begin reaches or passes _last, so with no match _begin can sit beyond
        /// _last.
        /// </summary>
        private void SetBeginFromBeginRequested()
        {
            _begin = _beginRequested;

            if (_begin < _first) { _begin = _first; }

            while (_begin < _last)
            {
                if (IsValid(_begin)) { break; }

                _begin = _begin.Add(_timeSpan);
            }
        }

        /// <summary>
        /// Clamps to _last, then walks backward to a listed time, stopping once _end reaches or
        /// passes _first.
        /// </summary>
        private void SetEndFromEndRequested()
        {
            _end = _endRequested;

            if (_end > _last) { _end = _last; }

            while (_end > _first)
            {
                if (IsValid(_end)) { break; }

                _end = _end.Subtract(_timeSpan);
            }
        }

        /// <summary>
        /// The range check is done before the list search, and the search uses exact DateTime
        /// equality, so times off the bar grid never match.
        /// </summary>
        private bool IsValid(DateTime dateTime)
        {
            if (dateTime < _first || dateTime > _last) { return false; }
            if (!_dateTimes.Contains(dateTime)) { return false; }

            return true;
        }  

        private enum PageDirection { Forward, Backward }

        private BarDuration _duration;

        /// <summary>
        /// Length of one bar; it is the unit for Up/Down and for the snapping walks.
        /// </summary>
        private TimeSpan _timeSpan;

        private BarRange _dataRangeType;

        /// <summary>
        /// The list is kept by reference, not copied; changes made through the caller's list affect
        /// later IsValid checks.
        /// </summary>
        private IList<DateTime> _dateTimes;

        private DateTime _first;

        private DateTime _last;

        /// <summary>
        /// Requested bounds: the window the user asked for. They can lie outside the data or
        /// between bars.
        /// </summary>
        private DateTime _beginRequested = DateTime.MinValue;

        private DateTime _endRequested = DateTime.MinValue;

        /// <summary>
        /// Begin and End are the requested bounds snapped to listed timestamps, and are what
        /// callers read as the shown window.
        /// </summary>
        private DateTime _begin;

        private DateTime _end;

        /// <summary>
        /// Page width for Custom ranges, counting both endpoint bars.
        /// </summary>
        private TimeSpan _desiredSpan;
    }
}
