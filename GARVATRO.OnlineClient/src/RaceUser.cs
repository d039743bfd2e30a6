using System;
using System.Collections.Generic;

namespace GARVATRO.OnlineClient
{
#if PCL_PELLERIX
    public class RaceUser
    {
        public long id;
        string username;
        public bool isRunning;
        public bool average;
        public bool raceLeaved;
        public bool finished;
        public int place;
        public int devTime;
        double distance;
        public double speed;
        public int power;
        public int energy;
        public int strokes;
        public int avPower;
        public int maxPower;
        public int spm;		//strokes per minute
        public int brakeLevel;
        public double grade;
        public int rpm;
        public int pulse;
        public int gear;	//current gear position: rightChainRingMax..ogsChainRingMax + chainRing
        public double pulsePercent;
        public double xpos;
        public double ypos;
        int maxPulse;   // Dies ist der Maximale Puls ohne Trainingszone
        int functionalThresholdPower;	//FTP
        public bool readyForRace;
        public bool rejoined;
        public int raceTimeMS;
        public long birth;
        public double height;
        public double weight;
        public bool gender;

        public OnlineGearSet gearset;
        public OnlineAutomatic automatic;

        public bool inShadow;
        public int rangeType;

        public long serverDataAge;
        public long incomingTime;

        DateTime finishTime;

        string teamShortName;
        long teamID;

        string avatar;

        public List<RaceUserTimeDist> timeDist;

        public RaceUser()
        {
            id = -1;
            raceLeaved = false;
            isRunning = false;
            average = false;
            finished = false;
            devTime = 0;
            distance = 0.0;
            speed = 0.0;
            power = 0;
            energy = 0;
            avPower = 0;
            maxPower = 0;
            spm = 0;
            brakeLevel = 0;
            strokes = 0;
            grade = 0.0;
            rpm = 0;
            pulse = 0;
            gear = 0;
            pulsePercent = 0.0;
            xpos = 0.0;
            ypos = 0.0;
            readyForRace = false;
            finishTime = DateTime.UtcNow;
            rejoined = false;
            raceTimeMS = 0;
            birth = 0;
            gender = false;
            height = 0;
            weight = 0;
            gearset = OnlineGearSet.ogsNone;
            automatic = OnlineAutomatic.oaNone;
            inShadow = false;
            timeDist = new List<RaceUserTimeDist>();
            rangeType = 0;
            maxPulse = 0;
            functionalThresholdPower = 0;
        }

        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        public long TeamID
        {
            get { return teamID; }
            set { teamID = value; }
        }

        public string TeamShortName
        {
            get { return teamShortName; }
            set { teamShortName = value; }
        }

        public string Avatar
        {
            get { return avatar; }
            set { avatar = value; }
        }

        public DateTime FinishTime
        {
            get { return finishTime; }
            set { finishTime = value; }
        }

        public int MaxPulse
        {
            get { return maxPulse; }
            set { maxPulse = value; }
        }

        public int FunctionalThresholdPower
        {
            get { return functionalThresholdPower;}
            set { functionalThresholdPower = value;}
        }

        public double RecalculatedDistance
        {
            get
            {
                if (isRunning && !raceLeaved && !finished)
                {
                    double sd = (DateTime.UtcNow.Ticks - incomingTime + serverDataAge) / 10000000.0;
                    double sp = speed / 3.6;
                    return distance + sp * sd / 1000;
                }
                else
                    return distance;
            }
        }

        public double Distance
        {
            get { return distance; }
            set { distance = value; }
        }
    }
#endif
}
