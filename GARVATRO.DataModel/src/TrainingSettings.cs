/*
 * Holds a user's training options as properties that raise change notifications: pulse limits,
 * target areas, goals, start values, speed and pitch limits, and pulse zones. The constructor and
 * init fill in defaults. init then replaces them with the current user's stored settings and zones
 * where those exist and are valid, and otherwise with the configured zones and defaults. saveZones
 * copies the properties back into the current user's stored settings and zones, or into
 * Config.Instance.ZoneConfigs when no user is set. GARVATRODataModel.Instance.CurrentUser and
 * Config.Instance are the shared state read and written here, so the current user must be set
 * before init can load that user's values.
 */
using System.Collections.Generic;
using GARVATRO.Database;
using static GARVATRO.Database.Common;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class TrainingSettings : PropertyNotifyBase
    {
        /// <summary>
        /// maxPulseOn and maxPulse are loaded, saved and reset together. maxMaxPulse changes only
        /// through its property and is not loaded, saved or reset here.
        /// </summary>
        bool maxPulseOn;
        int maxPulse;
        int maxMaxPulse;

        int targetPulse;

        bool showTargetRPMArea;
        int maxTargetRPM;
        int minTargetRPM;
        bool showTargetPulseArea;
        int maxTargetPulse;
        int minTargetPulse;

        bool targetDurationOn;
        bool targetDistanceOn;
        bool targetEnergyOn;
        int targetDuration;
        double targetDistance;
        int targetEnergy;
        /// <summary>
        /// Defaults to 25 both in the constructor and in the reset inside init.
        /// </summary>
        int cooldownTarget;

        bool playMaxPulseSound;
        string soundFile;
        int startPower;
        double startSpeed;
        int startBrakelevel;

        double maxSpeed;
        double maxPitch;

        /// <summary>
        /// Never stored; init sets it back to false every time.
        /// </summary>
        bool pulseControlling;

        int minPower;
        bool startWithLastValue;
        bool recoveryAfterTraining;

        bool showPulseZones;
        /// <summary>
        /// Ordered zone list. PulseZone1 to PulseZone5 expose its first five entries, and saveZones
        /// numbers the entries from 1 in this order.
        /// </summary>
        List<ZoneConfig> pulseZones;

        /// <summary>
        /// The constructor writes the fields directly, so no change notifications fire and
        /// Config.Instance.ZoneGeneralShow is not touched. The values match the ones init falls
        /// back to.
        /// </summary>
        public TrainingSettings()
        {
            maxPulseOn = false;
            targetDurationOn = false;
            targetDistanceOn = false;
            targetEnergyOn = false;

            maxPulse = 0;
            targetPulse = 0;
            showTargetPulseArea = false;
            showTargetRPMArea = false;

            maxTargetRPM = 0;
            minTargetRPM = 0;
            maxTargetPulse = 0;
            minTargetPulse = 0;

            targetDuration = 0;
            targetDistance = 0.0;
            targetEnergy = 0;
            cooldownTarget = 25;

            playMaxPulseSound = false;
            soundFile = "Media\\notify.wav";

            pulseControlling = false;

            maxPitch = 15.0;
            maxSpeed = 20.0;
            startSpeed = 2.0;
            startPower = 25;
            startBrakelevel = 1;

            minPower = 25;
            startWithLastValue = false;

            showPulseZones = false;
            recoveryAfterTraining = false;

            pulseZones = new List<ZoneConfig>();
            // The zones start as the configured zone list until init replaces them.
            for (int i = 0; i < Config.Instance.ZoneConfigs.Count; i++)
                pulseZones.Add(Config.Instance.ZoneConfigs[i]);
        }

        /// <summary>
        /// Call after the current user is known. Zones and settings are resolved separately, so a
        /// user can end up with stored zones and default settings, or the reverse.
        /// </summary>
        public void init()
        {
            // The list is rebuilt from scratch, so earlier edits to PulseZoneConfig are discarded.
            pulseZones.Clear();
            if (GARVATRODataModel.Instance.CurrentUser != null)
            {
                GARVATRODataModel.Instance.CurrentUser.loadZones();
                // Stored user zones are used only when exactly five exist, matching the five
                // PulseZone properties. Any other count leaves the list empty and falls through to
                // the configured zones.
                if (GARVATRODataModel.Instance.CurrentUser.Zones.Count == 5)
                {
                    foreach (UserZone ucfg in GARVATRODataModel.Instance.CurrentUser.Zones)
                    {
                        ZoneConfig cfg;
                        cfg = new ZoneConfig();
                        cfg.Name = ucfg.Name;
                        cfg.Show = ucfg.Show;
                        // Stored colours are kept as a 32-bit unsigned value; saveZones converts
                        // back with ToUInt32.
                        cfg.ZoneColor = CColor.CreateFromUInt32(ucfg.Color);
                        cfg.ZonePulseMin = ucfg.Minimum;
                        cfg.ZonePulseMax = ucfg.Maximum;
                        pulseZones.Add(cfg);
                    }
                }
            }
            // Reached when no user is set or the user does not have exactly five zones.
            if (pulseZones.Count == 0)
            {
                for (int i = 0; i < Config.Instance.ZoneConfigs.Count; i++)
                    pulseZones.Add(Config.Instance.ZoneConfigs[i]);
            }

            // ret records whether the user's stored settings were applied; if they were not, the
            // defaults below are set instead.
            bool ret = false;
            if (GARVATRODataModel.Instance.CurrentUser != null)
            {
                GARVATRODataModel.Instance.CurrentUser.loadTrainingSettings();
                // Stored settings are used only when they are present and flagged Valid.
                if (GARVATRODataModel.Instance.CurrentUser.TrainingSettings != null && GARVATRODataModel.Instance.CurrentUser.TrainingSettings.Valid )
                {
                    UserTrainingSettings uSettings = GARVATRODataModel.Instance.CurrentUser.TrainingSettings;
                   
                    // Each assignment goes through the property setter, so bound views get one
                    // notification per value. ShowPulseZones also updates
                    // Config.Instance.ZoneGeneralShow when it changes.
                    MaxPulseOn =  uSettings.MaxPulseOn;
                    MaxPulseValue = uSettings.MaxPulseValue;
                    TargetPulseValue = uSettings.TargetPulseValue;

                    MaxTargetRPM = uSettings.MaxTargetRPM;
                    MinTargetRPM = uSettings.MinTargetRPM;
                    ShowTargetRPMArea = uSettings.ShowTargetRPMArea;

                    MaxTargetPulse = uSettings.MaxTargetPulse;
                    MinTargetPulse = uSettings.MinTargetPulse;
                    ShowTargetPulseArea = uSettings.ShowTargetPulseArea;

                    TargetDuration = uSettings.TargetDuration;
                    TargetDistance = uSettings.TargetDistance;
                    TargetEnergy = uSettings.TargetEnergy;

                    TargetDurationOn = uSettings.TargetDurationOn;
                    TargetDistanceOn = uSettings.TargetDistanceOn;
                    TargetEnergyOn = uSettings.TargetEnergyOn;
                    CoolDownTarget = uSettings.CoolDownTarget;

                    PlayMaxPulseSound = uSettings.PlayMaxPulseSound;
                    MaxPulseSoundFile = uSettings.MaxPulseSoundFile;
                    StartPower = uSettings.StartPower;
                    StartBrakeLevel = uSettings.StartBrakeLevel;
                    StartSpeed = uSettings.StartSpeed;

                    MaxSpeed = uSettings.MaxSpeed;
                    MaxPitch = uSettings.MaxPitch;
                    ShowPulseZones = uSettings.ShowPulseZones;
                    RecoveryAfterTraining = uSettings.RecoveryAfterTraining;
                    StartWithLastValue = uSettings.StartWithLastValue;

                    MinPower = uSettings.MinimumPower;

                    ret= true;
                }
            }
            // Without stored settings, the display and target switches and the numeric values are
            // reset to the defaults.
            if (!ret)
            {
                MaxPulseOn = false;
                MaxPulseValue = 0;
                TargetPulseValue = 0;
                MaxTargetRPM = 0;
                MinTargetRPM = 0;
                MaxTargetPulse = 0;
                MinTargetPulse = 0;
                TargetDuration = 0;
                TargetDistance = 0.0;
                TargetEnergy = 0;
                CoolDownTarget = 25;
                PlayMaxPulseSound = false;
                MaxPulseSoundFile = "Media\\notify.wav";
                MaxPitch = 15.0;
                MaxSpeed = 20.0;
                StartSpeed = 2.0;
                StartPower = 25;
                StartBrakeLevel = 1;
                MinPower = 25;
                StartWithLastValue = false;
                RecoveryAfterTraining = false;
                TargetDurationOn = false;
                TargetDistanceOn = false;
                TargetEnergyOn = false;
                ShowTargetPulseArea = false;
                ShowTargetRPMArea = false;
                ShowPulseZones = false; // MUST BE FALSE TO SHOW ZONES IN TIME GRAPH!
            }
            // PulseControlling is reset on both paths because it is not part of the stored
            // settings.
            PulseControlling = false;
        }

        /// <summary>
        /// Writes the training settings as well as the pulse zones. With no current user, only the
        /// zones are written, into the configured zone list.
        /// </summary>
        public void saveZones()
        {
            if (GARVATRODataModel.Instance.CurrentUser != null)
            {
 
                UserTrainingSettings uSettings = null;
                // Reloading first lets an existing valid record be updated in place; otherwise a
                // new UserTrainingSettings is filled.
                GARVATRODataModel.Instance.CurrentUser.loadTrainingSettings();
                if (GARVATRODataModel.Instance.CurrentUser.TrainingSettings != null 
                    && GARVATRODataModel.Instance.CurrentUser.TrainingSettings.Valid)
                {
                    uSettings = GARVATRODataModel.Instance.CurrentUser.TrainingSettings;
                }
                else
                {
                    uSettings = new UserTrainingSettings();
                }

                    // MaxMaxPulse and PulseControlling are not written back.
                    uSettings.MaxPulseOn =  MaxPulseOn;
                    uSettings.MaxPulseValue = MaxPulseValue;
                    uSettings.TargetPulseValue = TargetPulseValue ;

                    uSettings.ShowTargetRPMArea = ShowTargetRPMArea;
                    uSettings.MaxTargetRPM = MaxTargetRPM;
                    uSettings.MinTargetRPM = MinTargetRPM;
         
                    uSettings.ShowTargetPulseArea = ShowTargetPulseArea ;
                    uSettings.MaxTargetPulse = MaxTargetPulse;
                    uSettings.MinTargetPulse = MinTargetPulse;
             
                    uSettings.TargetDurationOn = TargetDurationOn;
                    uSettings.TargetDistanceOn =TargetDistanceOn ;
                    uSettings.TargetEnergyOn =TargetEnergyOn ;

                    uSettings.TargetDuration = TargetDuration;
                    uSettings.TargetDistance = TargetDistance;
                    uSettings.TargetEnergy = TargetEnergy;
                    uSettings.CoolDownTarget = CoolDownTarget;

                    uSettings.PlayMaxPulseSound =  PlayMaxPulseSound;
                    uSettings.MaxPulseSoundFile = MaxPulseSoundFile ;
                    uSettings.StartPower = StartPower;
                    uSettings.StartBrakeLevel = StartBrakeLevel;
                    uSettings.StartSpeed = StartSpeed;
             
                    uSettings.MaxSpeed = MaxSpeed;
                    uSettings.MaxPitch = MaxPitch;
                    uSettings.ShowPulseZones = ShowPulseZones;
                    uSettings.RecoveryAfterTraining =RecoveryAfterTraining ;
                    uSettings.MinimumPower = MinPower;
                    uSettings.StartWithLastValue = StartWithLastValue;

                    // The record is assigned back to the user before updateTrainingSettings and
                    // update are called.
                    GARVATRODataModel.Instance.CurrentUser.TrainingSettings = uSettings;
                    GARVATRODataModel.Instance.CurrentUser.updateTrainingSettings();
                    GARVATRODataModel.Instance.CurrentUser.update();
            }
            // An empty zone list leaves both the user's zones and the configured zones untouched.
            if ( pulseZones.Count > 0)
            {
                if (GARVATRODataModel.Instance.CurrentUser != null)
                {
                    // The user's stored zones are replaced as a whole. Number runs from 1 to n in
                    // list order, and the colour is stored as a 32-bit value, the reverse of the
                    // conversion in init.
                    GARVATRODataModel.Instance.CurrentUser.Zones.Clear();
                    for (int i = 0; i < pulseZones.Count; i++)
                    {
                        ZoneConfig cfg = pulseZones[i];
                        UserZone ucfg = new UserZone();
                        ucfg.Number = i + 1;
                        ucfg.Color = cfg.ZoneColor.ToUInt32();
                        ucfg.Name = cfg.Name;
                        ucfg.Show = cfg.Show;
                        ucfg.Minimum = cfg.ZonePulseMin;
                        ucfg.Maximum = cfg.ZonePulseMax;
                        GARVATRODataModel.Instance.CurrentUser.Zones.Add(ucfg);
                    }
                    GARVATRODataModel.Instance.CurrentUser.updateZones();
                    GARVATRODataModel.Instance.CurrentUser.update();
                }
                else
                {
                    // Without a user, the configured zone list gets the same entries and its old
                    // contents are replaced.
                    Config.Instance.ZoneConfigs.Clear();
                    for (int i = 0; i < pulseZones.Count; i++)
                        Config.Instance.ZoneConfigs.Add(pulseZones[i]);
                }
            }
        }

        /// <summary>
        /// Unlike ShowPulseZones, this setter and the others below store the value and notify on
        /// every assignment, even when the value is unchanged.
        /// </summary>
        public bool MaxPulseOn
        {
            get { return maxPulseOn; }
            set {
                maxPulseOn = value;
                OnPropertyChanged("MaxPulseOn");
            }
        }

        public bool TargetDurationOn
        {
            get { return targetDurationOn; }
            set
            {
                targetDurationOn = value;
                OnPropertyChanged("TargetDurationOn");
            }
        }

        public bool TargetDistanceOn
        {
            get { return targetDistanceOn; }
            set
            {
                targetDistanceOn = value;
                OnPropertyChanged("TargetDistanceOn");
            }
        }

        public bool TargetEnergyOn
        {
            get { return targetEnergyOn; }
            set
            {
                targetEnergyOn = value;
                OnPropertyChanged("TargetEnergyOn");
            }
        }

        /// <summary>
        /// Not handled by init or saveZones.
        /// </summary>
        public int MaxMaxPulse
        {
            get { return maxMaxPulse; }
            set
            {
                maxMaxPulse = value;
                OnPropertyChanged("MaxMaxPulse");
            }
        }

        public int MaxPulseValue
        {
            get { return maxPulse; }
            set
            {
                maxPulse = value;
                OnPropertyChanged("MaxPulseValue");
            }
        }

        public int TargetPulseValue
        {
            get { return targetPulse; }
            set
            {
                targetPulse = value;
                OnPropertyChanged("TargetPulseValue");
            }
        }
      
        public bool ShowTargetPulseArea
        {
            get { return showTargetPulseArea; }
            set
            {
                showTargetPulseArea = value;
                OnPropertyChanged("ShowTargetPulseArea");
            }
        }
        public bool ShowTargetRPMArea
        {
            get { return showTargetRPMArea; }
            set
            {
                showTargetRPMArea = value;
                OnPropertyChanged("ShowTargetRPMArea");
            }
        }

        public int MaxTargetRPM
        {
            get { return maxTargetRPM; }
            set
            {
                maxTargetRPM = value;
                OnPropertyChanged("MaxTargetRPM");
            }
        }

        public int MinTargetRPM
        {
            get { return minTargetRPM; }
            set
            {
                minTargetRPM = value;
                OnPropertyChanged("MinTargetRPM");
            }
        }
              public int MaxTargetPulse
        {
            get { return maxTargetPulse; }
            set
            {
                maxTargetPulse = value;
                OnPropertyChanged("MaxTargetPulse");
            }
        }

        public int MinTargetPulse
        {
            get { return minTargetPulse; }
            set
            {
                minTargetPulse = value;
                OnPropertyChanged("MinTargetPulse");
            }
        }

        public int TargetDuration
        {
            get { return targetDuration; }
            set
            {
                targetDuration = value;
                OnPropertyChanged("TargetDuration");
            }
        }

        public double TargetDistance
        {
            get { return targetDistance; }
            set
            {
                targetDistance = value;
                OnPropertyChanged("TargetDistance");
            }
        }

        public int TargetEnergy
        {
            get { return targetEnergy; }
            set
            {
                targetEnergy = value;
                OnPropertyChanged("TargetEnergy");
            }
        }

          public int CoolDownTarget
        {
            get { return cooldownTarget; }
            set
            {
                cooldownTarget = value;
                OnPropertyChanged("CoolDownTarget");
            }
        }


        public bool PlayMaxPulseSound
        {
            get { return playMaxPulseSound; }
            set
            {
                playMaxPulseSound = value;
                OnPropertyChanged("PlayMaxPulseSound");
            }
        }

        public string MaxPulseSoundFile
        {
            get { return soundFile; }
            set
            {
                soundFile = value;
                OnPropertyChanged("MaxPulseSoundFile");
            }
        }

        /// <summary>
        /// Not persisted; init resets it to false.
        /// </summary>
        public bool PulseControlling
        {
            get { return pulseControlling; }
            set
            {
                pulseControlling = value;
                OnPropertyChanged("PulseControlling");
            }
        }

        public int StartPower
        {
            get { return startPower; }
            set
            {
                startPower = value;
                OnPropertyChanged("StartPower");
            }
        }

        public double StartSpeed
        {
            get { return startSpeed; }
            set
            {
                startSpeed = value;
                OnPropertyChanged("StartSpeed");
            }
        }

        public int StartBrakeLevel
        {
            get { return startBrakelevel; }
            set
            {
                startBrakelevel = value;
                OnPropertyChanged("StartBrakeLevel");
            }
        }

        public int MinPower
        {
            get { return minPower; }
            set
            {
                minPower = value;
                OnPropertyChanged("MinPower");
            }
        }

        public bool StartWithLastValue
        {
            get { return startWithLastValue; }
            set
            {
                startWithLastValue = value;
                OnPropertyChanged("StartWithLastValue");
            }
        }

        public double MaxSpeed
        {
            get { return maxSpeed; }
            set
            {
                maxSpeed = value;
                OnPropertyChanged("MaxSpeed");
            }
        }

        public double MaxPitch
        {
            get { return maxPitch; }
            set
            {
                maxPitch = value;
                OnPropertyChanged("MaxPitch");
            }
        }

        public bool RecoveryAfterTraining
        {
            get { return recoveryAfterTraining; }
            set
            {
                recoveryAfterTraining = value;
                OnPropertyChanged("RecoveryAfterTraining");
            }
        }

        /// <summary>
        /// Only a real change is applied. It is copied into Config.Instance.ZoneGeneralShow, and
        /// PulseZonesUpdated then refreshes the zone properties.
        /// </summary>
        public bool ShowPulseZones
        {
            get { return showPulseZones; }
            set
            {
                if (value != showPulseZones)
                {
                    showPulseZones = value;
                    Config.Instance.ZoneGeneralShow = showPulseZones;
                    OnPropertyChanged("ShowPulseZones");
                    PulseZonesUpdated();
                }
            }
        }

        /// <summary>
        /// Returns the live list. After changing its contents, call PulseZonesUpdated, because
        /// edits to the list raise no notification here.
        /// </summary>
        public List<ZoneConfig> PulseZoneConfig
        {
            get { return pulseZones; }
        }

        /// <summary>
        /// Each PulseZoneN returns entry N-1, or a new default ZoneConfig when the list is shorter,
        /// so bindings never index past the end.
        /// </summary>
        public ZoneConfig PulseZone1
        {
            get
            {
                if (pulseZones.Count >0 )
                    return pulseZones[0];
                return new ZoneConfig();
            }
        }

        public ZoneConfig PulseZone2
        {
            get
            {
                if (pulseZones.Count >1 )
                    return pulseZones[1];
                return new ZoneConfig();
            }
        }
        public ZoneConfig PulseZone3
        {
            get
            {
                if (pulseZones.Count >2 )
                    return pulseZones[2];
                return new ZoneConfig();
            }
        }

        public ZoneConfig PulseZone4
        {
            get
            {
                if (pulseZones.Count >3 )
                    return pulseZones[3];
                return new ZoneConfig();
             }
        }

        public ZoneConfig PulseZone5
        {
            get
            {
                if (pulseZones.Count >4 )
                    return pulseZones[4];
                return new ZoneConfig();
              }
        }

        /// <summary>
        /// Raises a change for the list and all five zone slots, so that views re-read them after
        /// the zones are edited or ShowPulseZones changes.
        /// </summary>
        public void PulseZonesUpdated()
        {
            OnPropertyChanged("PulseZoneConfig");
            OnPropertyChanged("PulseZone1");
            OnPropertyChanged("PulseZone2");
            OnPropertyChanged("PulseZone3");
            OnPropertyChanged("PulseZone4");
            OnPropertyChanged("PulseZone5");
        }
    }
}
