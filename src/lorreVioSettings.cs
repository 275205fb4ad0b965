/*
 * Serializable holder of ping, interval, logging and archive options whose defaults come from the
 * field initializers, except for Interval.
 */
using System;

namespace brariNo
{
	[Serializable]
    public class lorreVioSettings
    {
        private bool _enablePing = true;
        private int _interval = 10000; //default in milliseconds (10 seconds)
        private bool _enableLogging;
        private bool _enableArchive = true;

        public bool EnablePing
        {
            get { return _enablePing; }
            set { _enablePing = value; }
        }
        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public bool EnableLogging
        {
            get { return _enableLogging; }
            set { _enableLogging = value; }
        }

        public bool EnableArchive
        {
            get { return _enableArchive; }
            set { _enableArchive = value; }
        }
        public lorreVioSettings()
        {
            // The constructor overrides the 10000 initializer, so a new instance starts with an
            // interval of 5000 milliseconds; values are not validated, so a zero or negative
            // interval is kept as given.
            _interval = 5000;
        }
    }
}
