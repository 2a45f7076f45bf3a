using System;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Progress information class
    /// </summary>
    public class ProgressStatus
    {
        /// <summary>
        /// Lock object
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Text to show into the progress window
        /// </summary>
        private string _text = "";
        /// <summary>
        /// Total job to do
        /// </summary>
        private long _total;
        /// <summary>
        /// Step to do
        /// </summary>
        private long _step = 0;
        /// <summary>
        /// Time the process starts
        /// </summary>
        private DateTime _start_time = DateTime.Now;

        /// <summary>
        /// Gets or sets Total job to do
        /// </summary>
        public long Total
        {
            get
            {
                return _total;
            }
            set
            {
                _total = value;
            }
        }

        /// <summary>
        /// Gets or sets Step to do
        /// </summary>
        public long Step
        {
            get
            {
                return _step;
            }
            set
            {
                _step = value;
            }
        }

        /// <summary>
        /// Gets progress percent
        /// </summary>
        public int Percent
        {
            get
            {
                // A zero total or step gives 0 instead of dividing by zero.
                if (0 == _total || 0 == _step)
                {
                    return 0;
                }
                // Integer division truncates: step 1 of total 3 gives 33. A step past the total
                // gives more than 100.
                return (int)(_step * 100 / _total);
            }
        }

        /// <summary>
        /// Gets or sets time the process starts
        /// </summary>
        public DateTime StartTime
        {
            set
            {
                _start_time = value;
            }
            get
            {
                return _start_time;
            }
        }

        /// <summary>
        /// Gets elapsed time
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                // Local time, the same clock as the default start time, which is set when the
                // object is constructed.
                return DateTime.Now - _start_time;
            }
        }

        /// <summary>
        /// Gets elapsed time string
        /// </summary>
        public string ElapsedTimeString
        {
            get
            {
                TimeSpan elapsed;
                elapsed = ElapsedTime;
                // Hours is the 0–23 component, so whole days are dropped: 25 hours shows as
                // 01:00:00.
                return (
                    elapsed.Hours.ToString("D2") + ":"
                    + elapsed.Minutes.ToString("D2") + ":"
                    + elapsed.Seconds.ToString("D2"));
            }
        }

        /// <summary>
        /// Gets remaining time
        /// </summary>
        public TimeSpan RemainingTime
        {
            get
            {
                TimeSpan res;

                if ((0 == _total) || (0 == _step))
                {
                    res = TimeSpan.Zero;
                }
                else
                {
                    // Linear estimate from the rate so far. For total 100 and step 25 after 10 s,
                    // this gives 75 × 10 s / 25 = 30 s. Abs keeps the result positive when the
                    // step overshoots the total.
                    res = TimeSpan.FromTicks((long)(
                    ( Math.Abs(_total - _step)
                        * (double)ElapsedTime.Ticks) / _step));
                }

                return res;
            }
        }

        /// <summary>
        /// Gets remaining time string
        /// </summary>
        public string RemainingTimeString
        {
            get
            {
                TimeSpan remaining;
                remaining = RemainingTime;
                return (
                    remaining.Hours.ToString("D2") + ":"
                    + remaining.Minutes.ToString("D2") + ":"
                    + remaining.Seconds.ToString("D2"));
            }
        }

        /// <summary>
        /// Gets or sets text to show into the progress window
        /// </summary>
        public string Text
        {
            set
            {
                _text = value;
            }
            get
            {
                return _text;
            }
        }

        /// <summary>
        /// Copy content to target
        /// </summary>
        /// <param name="target">Target to copy to</param>
        public void CopyTo(ProgressStatus target)
        {
            // Start time is copied too, so the target's elapsed and remaining times match the
            // source's.
            lock (_lock)
            {
                target._text = this._text;
                target._total = this._total;
                target._step = this._step;
                target._start_time = this._start_time;
            }
        }
    }
}
