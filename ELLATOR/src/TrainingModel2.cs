
/*
 * Holds show and hide flags for the training screen's panels. Each panel has a configuration flag
 * and an active flag, and a read-only Visible property that combines them. A setter raises a
 * change notice only when the value actually changes. It then notifies both its own name and the
 * panel's Visible name, so bindings re-read the combined value. Fullscreen mode hides the
 * animation panel, and it limits the course graph to times when the training controller reports an
 * animation.
 */
namespace GARVATRO
{
    public class TrainingModel2 : PELLERIX.Common.PropertyNotifyBase
    {
        /// <summary>
        /// Every panel flag starts true, so each panel is visible until one of its flags is
        /// cleared; fullscreen starts off.
        /// </summary>
        private bool _RaceRankingVisibleByConfig = true;
        private bool _RaceRankingActive = true;
        private bool _CourseGraphVisibleByConfig = true;
        private bool _CourseGraphActive = true;
        private bool _AnimationVisibleByConfig = true;
        private bool _AnimationActive = true;
        private bool _TrainingUserStatusVisibleByConfig = true;
        private bool _TrainingUserStatusActive = true;
        private bool _TrainingStatusVisibleByConfig = true;
        private bool _TrainingStatusActive = true;
        private bool _TrainingGraphVisibleByConfig = true;
        private bool _TrainingGraphActive = true;
        private bool _fullscreenActive = false;
        /// <summary>
        /// Besides its own name, raises CourseGraphVisible and AnimationVisible, because only those
        /// two getters read this flag; the other panels ignore fullscreen.
        /// </summary>
        public bool FullscreenActive
        {
            get { return _fullscreenActive; }
            set
            {
                if (_fullscreenActive != value)
                {
                    _fullscreenActive = value;
                    OnPropertyChanged("FullscreenActive");
                    OnPropertyChanged("CourseGraphVisible");
                    OnPropertyChanged("AnimationVisible");
                }
            }
        }

        public bool RaceRankingVisibleByConfig
        {
            get { return _RaceRankingVisibleByConfig; }
            // Setting the current value raises no notice. On a change, the second notice is what
            // makes bindings on RaceRankingVisible update, since that property has no setter of
            // its own.
            set
            {
                if (_RaceRankingVisibleByConfig != value)
                {
                    _RaceRankingVisibleByConfig = value;
                    OnPropertyChanged("RaceRankingVisibleByConfig");
                    OnPropertyChanged("RaceRankingVisible");
                }
            }
        }
        public bool RaceRankingActive
        {
            get { return _RaceRankingActive; }
            set
            {
                if (_RaceRankingActive != value)
                {
                    _RaceRankingActive = value;
                    OnPropertyChanged("RaceRankingActive");
                    OnPropertyChanged("RaceRankingVisible");
                }
            }
        }
        /// <summary>
        /// True only when both flags are true, for example when config is true but active is false
        /// the result is false.
        /// </summary>
        public bool RaceRankingVisible
        {
            get { return RaceRankingVisibleByConfig && RaceRankingActive; }
        }

        public bool CourseGraphVisibleByConfig
        {
            get { return _CourseGraphVisibleByConfig; }
            set
            {
                if (_CourseGraphVisibleByConfig != value)
                {
                    _CourseGraphVisibleByConfig = value;
                    OnPropertyChanged("CourseGraphVisibleByConfig");
                    OnPropertyChanged("CourseGraphVisible");
                }
            }
        }
        public bool CourseGraphActive
        {
            get { return _CourseGraphActive; }
            set
            {
                if (_CourseGraphActive != value)
                {
                    _CourseGraphActive = value;
                    OnPropertyChanged("CourseGraphActive");
                    OnPropertyChanged("CourseGraphVisible");
                }
            }
        }
        /// <summary>
        /// Outside fullscreen this is just both flags combined. In fullscreen, the controller's
        /// IsAnimation must also be true: with both flags true and IsAnimation false the result is
        /// false, and leaving fullscreen makes it true. IsAnimation is read fresh on each get, but
        /// this class raises CourseGraphVisible only from FullscreenActive and the two course graph
        /// setters.
        /// </summary>
        public bool CourseGraphVisible
        {
            get
            {
                if (FullscreenActive)
                    return GARVATROModel.Instance.TrainingController.IsAnimation && CourseGraphVisibleByConfig && CourseGraphActive;
                else
                    return CourseGraphVisibleByConfig && CourseGraphActive;
            }
        }

        public bool AnimationVisibleByConfig
        {
            get { return _AnimationVisibleByConfig; }
            set
            {
                if (_AnimationVisibleByConfig != value)
                {
                    _AnimationVisibleByConfig = value;
                    OnPropertyChanged("AnimationVisibleByConfig");
                    OnPropertyChanged("AnimationVisible");
                }
            }
        }
        public bool AnimationActive
        {
            get { return _AnimationActive; }
            set
            {
                if (_AnimationActive != value)
                {
                    _AnimationActive = value;
                    OnPropertyChanged("AnimationActive");
                    OnPropertyChanged("AnimationVisible");
                }
            }
        }
        /// <summary>
        /// Fullscreen always hides the animation panel: with both flags true and fullscreen on, the
        /// result is false.
        /// </summary>
        public bool AnimationVisible
        {
            get { return AnimationVisibleByConfig && AnimationActive && !FullscreenActive; }
        }

        public bool TrainingUserStatusVisibleByConfig
        {
            // Same pattern as the other panels: a change raises the flag's own name and then
            // TrainingUserStatusVisible.
            get { return _TrainingUserStatusVisibleByConfig; }
            set
            {
                if (_TrainingUserStatusVisibleByConfig != value)
                {
                    _TrainingUserStatusVisibleByConfig = value;
                    OnPropertyChanged("TrainingUserStatusVisibleByConfig");
                    OnPropertyChanged("TrainingUserStatusVisible");
                }
            }
        }
        public bool TrainingUserStatusActive
        {
            get { return _TrainingUserStatusActive; }
            set
            {
                if (_TrainingUserStatusActive != value)
                {
                    _TrainingUserStatusActive = value;
                    OnPropertyChanged("TrainingUserStatusActive");
                    OnPropertyChanged("TrainingUserStatusVisible");
                }
            }
        }
        public bool TrainingUserStatusVisible
        {
            // The operands are written in the opposite order to the other panels, but the result
            // is the same logical AND.
            get { return TrainingUserStatusActive && TrainingUserStatusVisibleByConfig; }
        }

        public bool TrainingStatusVisibleByConfig
        {
            get { return _TrainingStatusVisibleByConfig; }
            set
            {
                if (_TrainingStatusVisibleByConfig != value)
                {
                    _TrainingStatusVisibleByConfig = value;
                    OnPropertyChanged("TrainingStatusVisibleByConfig");
                    OnPropertyChanged("TrainingStatusVisible");
                }
            }
        }
        public bool TrainingStatusActive
        {
            get { return _TrainingStatusActive; }
            set
            {
                if (_TrainingStatusActive != value)
                {
                    _TrainingStatusActive = value;
                    OnPropertyChanged("TrainingStatusActive");
                    OnPropertyChanged("TrainingStatusVisible");
                }
            }
        }
        /// <summary>
        /// Recomputed on every read from the two flags; it is notified by the
        /// TrainingStatusVisibleByConfig and TrainingStatusActive setters.
        /// </summary>
        public bool TrainingStatusVisible
        {
            get { return TrainingStatusVisibleByConfig && TrainingStatusActive; }
        }

        public bool TrainingGraphVisibleByConfig
        {
            get { return _TrainingGraphVisibleByConfig; }
            set
            {
                if (_TrainingGraphVisibleByConfig != value)
                {
                    _TrainingGraphVisibleByConfig = value;
                    OnPropertyChanged("TrainingGraphVisibleByConfig");
                    OnPropertyChanged("TrainingGraphVisible");
                }
            }
        }
        public bool TrainingGraphActive
        {
            get { return _TrainingGraphActive; }
            set
            {
                if (_TrainingGraphActive != value)
                {
                    _TrainingGraphActive = value;
                    OnPropertyChanged("TrainingGraphActive");
                    OnPropertyChanged("TrainingGraphVisible");
                }
            }
        }
        /// <summary>
        /// Like the status panels, the training graph ignores fullscreen and shows whenever both of
        /// its flags are true.
        /// </summary>
        public bool TrainingGraphVisible
        {
            get { return TrainingGraphVisibleByConfig && TrainingGraphActive; }
        }
    }
}
