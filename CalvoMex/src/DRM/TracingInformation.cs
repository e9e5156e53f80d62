/*
 * Records how a license is used: a usage counter, the last known time, lists of long app values
 * that are working or waiting, and device pairs of a long and a string that are connected or
 * waiting. Every constructor runs the default one first, so all lists start non-null and
 * LastKnownTime starts at the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace CalvoMex.DRM
{
    public class TracingInformation
    {
        public int CurrentAppUsages;
        public DateTime LastKnownTime;
        public List<long> WorkingApps;
        public List<long> WaitingLineApps;
        public List<KeyValuePair<long, string>> ConnectedDevices;
        public List<KeyValuePair<long, string>> WaitingLineDevices;

        public TracingInformation()
        {
            LastKnownTime = DateTime.UtcNow;
            CurrentAppUsages = 0;
            WorkingApps = new List<long>();  
            WaitingLineApps = new List<long>();
            ConnectedDevices = new List<KeyValuePair<long, string>>();
            WaitingLineDevices = new List<KeyValuePair<long, string>>();
        }
        /// <summary>
        /// The start time goes into both the working list and the waiting list.
        /// </summary>
        public TracingInformation(long _appStartTime) : this()
        {
            WorkingApps.Add(_appStartTime);
            WaitingLineApps.Add(_appStartTime);
        }
        public TracingInformation(int _currentAppUsages, DateTime _lastKnownTime) : this()
        {
            CurrentAppUsages = _currentAppUsages;
            LastKnownTime = _lastKnownTime;
        }

        /// <summary>
        /// Copies the lists so that changes to the copy do not reach _other, which must not be
        /// null. A null list in _other leaves the new empty list in place instead of copying the
        /// null. KeyValuePair is a struct, so each device pair is copied by value.
        /// </summary>
        public TracingInformation(TracingInformation _other) : this()
        {
            CurrentAppUsages = _other.CurrentAppUsages;
            LastKnownTime = _other.LastKnownTime;

            if (_other.WorkingApps != null)
                WorkingApps = new List<long>(_other.WorkingApps);

            if (_other.WaitingLineApps != null)
                WaitingLineApps = new List<long>(_other.WaitingLineApps);

            if (_other.ConnectedDevices != null)
            {
                foreach (var device in _other.ConnectedDevices)
                    ConnectedDevices.Add(new KeyValuePair<long, string>(device.Key, device.Value));
            }

            if (_other.WaitingLineDevices != null)
            {
                foreach (var device in _other.WaitingLineDevices)
                    WaitingLineDevices.Add(new KeyValuePair<long, string>(device.Key, device.Value));
            }
        }
        /// <summary>
        /// Copies the tracing part of _keyData; a null TracingInfo there throws.
        /// </summary>
        public TracingInformation(EzKeyData _keyData) : this(_keyData.TracingInfo)
        {
        }
    }
}
