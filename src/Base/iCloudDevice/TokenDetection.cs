/*
 * Tracks how long it has been since the login token timer was started or reset. One process-wide
 * instance is created lazily with double-checked locking. Start and Reset record the current time,
 * and isOverdue reports whether more than 30 minutes have passed since then. Stop only writes a
 * trace line and keeps the recorded time.
 */
using System;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class TokenDetection
    {
        // Single  
        private static TokenDetection instance = null;  
        private static readonly object padlock = new object();
        private DateTime watch = DateTime.Now;
        private TimeSpan interval = TimeSpan.FromMinutes(30); // delta time between two access.
        
        //Constructor  
        private TokenDetection() { } 
        
        public static TokenDetection Instance  {  
            get  
            {
                if (instance == null)
                {
                    lock (padlock)
                    {   
                        if (instance == null)
                        {
                            instance = new TokenDetection(); 
                        }   
                    }
                }
            
                return instance; 
            }
        }
        
        public void Start()
        {
            Loger.Trace("TokenDetection Start");
            watch = DateTime.Now;
        }
        
        public void Reset()
        {
            Loger.Trace("TokenDetection Reset");
            watch = DateTime.Now;
        }

        public void Stop()
        {
            Loger.Trace("TokenDetection Stop");
        }
        
        public bool isOverdue
        {
            get
            {
                // Elapsed ticks since watch. If started at 10:00 and checked at 10:31, the 31
                // minutes exceed the 30-minute interval and it returns true. Exactly 30 minutes
                // returns false.
                TimeSpan now  =new TimeSpan(DateTime.Now.Ticks - this.watch.Ticks);
                Loger.Trace(string.Format("TokenDetection isOverdue:{0}", now.TotalMinutes));
                    return now > interval;
            }
        }

    }
}
