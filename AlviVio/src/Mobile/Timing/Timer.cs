/*
 * Measures named durations with the local clock and stores each finished measurement in a
 * dictionary shared by all instances and keyed by name. Constructing a timer clears any earlier
 * result under that name and starts timing. Stop, or Dispose at the end of a using block, records
 * the elapsed time, and Results exposes what has been recorded.
 */
using System;
using System.Collections.Generic;

namespace AlviVio.Mobile.Timing
{
    public class Timer : IDisposable
    {
        protected string _name;
        protected DateTime _startTime;
        protected DateTime _endTime;
        protected TimeSpan _duration;
        protected bool _running;

        /// <summary>
        /// This is static, so a result outlives its timer, and a later timer with the same name
        /// replaces the entry instead of adding a second one.
        /// </summary>
        protected static Dictionary<string, TimerResult> _timerResults = new Dictionary<string, TimerResult>();

        public Timer(string name)
        {
            _name = name;
            DeleteResult(name);
            Start();
        }

        public void Start()
        {
            _startTime = System.DateTime.Now;
            _running = true;
        }

        public void Stop()
        {
            // Only the first Stop after a Start records anything, so calling Dispose after an
            // explicit Stop keeps the result. Calling Start again lets a later Stop overwrite it.
            if (_running)
            {
                _endTime = System.DateTime.Now;
                _duration = _endTime.Subtract(_startTime);
                _running = false;
                AddResult(_name, _duration);
            }
        }

        public TimeSpan Duration
        {
            // Stays TimeSpan.Zero until the first Stop.
            get { return _duration; }
        }

        public string Name
        {
            get { return _name; }
        }
        #region IDisposable Members

        public void Dispose()
        {
            Stop();
        }

        #endregion
        protected static void AddResult(string name, TimeSpan duration)
        {
            _timerResults[name] = new TimerResult(name, duration);
        }

        protected static void DeleteResult(string name)
        {
            if (_timerResults.ContainsKey(name))
            {
                _timerResults.Remove(name);
            }
        }

        public static IEnumerable<TimerResult> Results
        {
            // Values is a live view of the dictionary, so results added or removed later show up
            // through it.
            get { return _timerResults.Values; }
        }

        public class TimerResult
        {
            protected string _name;
            protected TimeSpan _duration;

            internal TimerResult(string name, TimeSpan duration)
            {
                _name = name;
                _duration = duration;
            }

            public string Name
            {
                get { return _name; }
            }

            public TimeSpan Duration
            {
                get { return _duration; }
            }
        }
    }
}
