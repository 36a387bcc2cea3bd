/*
 * Puts the status message back to "Ready" a fixed delay after the last call to StartMsgTimer.
 * InitTimer must run first, to bind the main window and create the timer. Elapsed fires on a
 * thread-pool thread, so the handler goes back through the window's Dispatcher before it stops the
 * timer and updates the status.
 */
using System;
using System.Timers;
using System.Threading;

namespace PowerStudio
{
    public class ClsMessageTimer
    {
        public const int TIMERINTERVAL = 3000; //delay in milliseconds
        private MainWindow MainWnd;
        
        public void InitTimer(MainWindow wnd)
        {
            MainWnd = wnd;
            MsgTimer = new System.Timers.Timer(TIMERINTERVAL);
            MsgTimer.Elapsed += new ElapsedEventHandler(MsgClock_Elapsed);
        }

        public void StartMsgTimer()
        {
            // Stopping before starting restarts the countdown, so each call moves the reset to a
            // full interval after the latest message.
            MsgTimer.Stop();
            MsgTimer.Start();
        }

        void MsgClock_Elapsed(object sender, ElapsedEventArgs e)
        {
            MainWnd.Dispatcher.Invoke(new Action(TimerResource));
        }

        System.Timers.Timer MsgTimer = new System.Timers.Timer();

        private void TimerResource()
        {
            MsgTimer.Stop();
            ClsGlobal.ShowStatusMessage("Ready");
        }
    }
}
