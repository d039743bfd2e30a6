/*
 * Holds license and feature flags for data binding: each setter raises a change notification for
 * its own property and for any computed property that reads it, so IsFullversion and
 * HasOnlineFunctions refresh without setters of their own. A new instance starts as a trial with
 * all four feature flags on and test mode off. TestMode has no setter, so it stays false for the
 * object's lifetime.
 */
using System;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class AppLicense : PropertyNotifyBase
    {
        private bool isTrial;
        private bool hasTestsAndCoaching;
        private bool hasTours;
        private bool hasOnlineSynchronization;
        private bool hasOnlineRacing;
        private Boolean testMode;

        public AppLicense()
        {
            isTrial = true;
            hasTours = true;
            hasTestsAndCoaching = true;
            hasOnlineRacing = true;
            hasOnlineSynchronization = true;
            this.testMode = false;
        }

        public bool IsTrial
        {
            get { return isTrial; }
            // Also announces IsFullversion, because that getter is just the negation of isTrial.
            set { isTrial = value; OnPropertyChanged("IsTrial"); OnPropertyChanged("IsFullversion"); }
        }

        public bool IsFullversion
        {
            get { return !isTrial; }
        }

        public bool TestMode
        {
            get { return this.testMode; }
        }

        public bool HasTestsAndCoaching
        {
            get { return hasTestsAndCoaching; }
            set { hasTestsAndCoaching = value; OnPropertyChanged("HasTestsAndCoaching"); }
        }

        public bool HasTours
        {
            get { return hasTours; }
            set { hasTours = value; OnPropertyChanged("HasTours"); }
        }

        public bool HasOnlineSynchronization
        {
            get { return hasOnlineSynchronization; }
            set { hasOnlineSynchronization = value; OnPropertyChanged("HasOnlineSynchronization"); OnPropertyChanged("HasOnlineFunctions"); }
        }

        public bool HasOnlineRacing
        {
            get { return hasOnlineRacing; }
            set { hasOnlineRacing = value; OnPropertyChanged("HasOnlineRacing"); OnPropertyChanged("HasOnlineFunctions"); }
        }

        /// <summary>
        /// Read-only and computed, so it relies on the two online setters above to announce its
        /// changes.
        /// </summary>
        public bool HasOnlineFunctions { get => HasOnlineRacing || HasOnlineSynchronization; }
        /// <summary>
        /// Feature keys as plain strings, each equal to its constant's own name.
        /// </summary>
        public const String TestsAndCoachingFeature = "TestsAndCoachingFeature";
        public const String ToursFeature = "ToursFeature";
        public const String OnlineSynchronizationFeature = "OnlineSynchronizationFeature";
        public const String OnlineRacingFeature = "OnlineRacingFeature";
    }
}
