/*
 * Counts an inactivity timeout down in seconds and raises Logout on the main thread when it runs
 * out. A platform timer created in the constructor ticks every 1000 ms. A tick decrements the
 * counter only while Active and the global AutoLogout setting are both true, but every tick
 * updates the memory status and the remote-control ticker. Changing Active or calling
 * userInteraction resets the counter to AutoLogoutTime times 60.
 */
using System;
using PELLERIX.CommonPCL;

namespace GARVATRO.DataModel
{
    public class AutoLogout : PropertyNotifyBase
    {
        private int counter;
        private bool active;
        private EventHandler logoutEvent;
        private ITimer timer;

        private void onTimer(Object state)
        {
            if (active && Config.Instance.AutoLogout)
            {
                counter--;

                // The counter is not reset after firing, so Logout repeats on each tick until
                // Active changes or userInteraction runs.
                if (counter <= 0)
                {
                    PELLERIX.CommonPCL.Helper.CallDelegateOnMainThread(logoutEvent, this, null);
                }

                OnPropertyChanged("Timeout");
            }

            GARVATRODataModel.Instance.updateMemoryStatus();
            RemoteControl.Instance.Ticker();
        }


        public AutoLogout()
        {
            timer = GARVATRODataModel.Platform.CreateTimer(onTimer, null, 1000, 1000);
        }

        public bool Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    counter = Config.Instance.AutoLogoutTime * 60;
                    OnPropertyChanged("Active");
                    OnPropertyChanged("Timeout");
                }
            }
        }

        public int Timeout
        {
            get { return counter; }
        }

        public event EventHandler Logout
        {
            add { logoutEvent += value; }
            remove { logoutEvent -= value; }
        }

        public void userInteraction()
        {
            int oldCounter = counter;

            counter = Config.Instance.AutoLogoutTime * 60;

            // Notifies only when fewer than 30 seconds remained; resets from a higher count are
            // not announced.
            if (oldCounter < 30 && active)
            {
                OnPropertyChanged("Timeout");
            }
        }
    }
}
