using System;
using System.Security.Cryptography.X509Certificates;

namespace RalnoBex.Connector
{
    public static class SignatureCheckResultWaitTimer
    {

        /// <summary>
        /// Minimun wait time between checks on upload state - not useful to flood the eUZ backend with requests none of us can create ;)
        /// </summary>
        private static readonly long MIN_WAIT_MILLIS = 300;

        /// <summary>
        /// When the real server processing time is over, we encounter slower server responses, so throtteling down raises eventually.
        /// Once there we want to cap the wait time to not waist to much connection time to PDFs being slightly larger than 8MB...
        /// </summary>
        private static readonly long MAX_WAIT_MILLIS = 1000;

        /// <summary>
        /// The amount of time to ramp up from 0 to MAX_WAIT_MILLIS between tries
        /// </summary>
        private static readonly long RAMP_MILLIS = 3000;

        /// <summary>
        /// The constant slope of the ramp
        /// </summary>
        private static readonly double RAMP_SLOPE = (double)(MAX_WAIT_MILLIS-MIN_WAIT_MILLIS) / (double)RAMP_MILLIS;

        /// <summary>
        /// Return the next time at which a servers processing state should be asked.
        /// 
        /// We prepare a slowing collage downloader that starts to query the real server as fast as possible,
        /// but backs of when it takes to long eventually and caps that wait time.
        /// 
        /// This is equal to the client, but scaling a bit freer and faster than the client (since we know the file we are looking for on the server better nowadays).
        /// 
        /// You know that rail on the ceiling in some dance schools that lifts all dancers with propeller arms at once when it is grabbed.
        /// Or a short steep ramp followed by a plain level for simpler equations ;)
        /// 
        /// Servers will return >50% immeadiatley when being asked, thus throttling at the beginning to 0.1**sec^2...
        /// </summary>
        /// <param name="alreadyWaitedMillis">
        /// What has already been waited in the current upload.
        /// </param>
        public static long CalculateMillisBetweenTries(long alreadyWaitedMillis, long maxTotalWaitMillis) {


            // Once the total budget is used up, the wait is 0 and the caller should stop polling.
            if (alreadyWaitedMillis > maxTotalWaitMillis) { return 0;  }

            double waitMillis;

            var rampEndWaitMillis = RAMP_MILLIS;
            // The wait climbs over the first RAMP_MILLIS, holds at MAX_WAIT_MILLIS, then falls
            // over the last RAMP_MILLIS. For example, with 10000 total and 1500 already waited,
            // the wait is 300 + 0.2333*1500 = 650.
            var capBeginWaitMillis = maxTotalWaitMillis - RAMP_MILLIS; // remove time from both ramps from total wait time to not overlap ramps ;)


            // The falling ramp is checked first, so when the total is under 2*RAMP_MILLIS it takes
            // priority over the rising one.
            if (alreadyWaitedMillis >= capBeginWaitMillis)
            {
                // At alreadyWaited equal to the total, this leaves MIN_WAIT_MILLIS, which the cap
                // below reduces to 0.
                waitMillis = MIN_WAIT_MILLIS + RAMP_SLOPE* (maxTotalWaitMillis - alreadyWaitedMillis);
            }
            else if (alreadyWaitedMillis <= rampEndWaitMillis)
            {
                waitMillis = MIN_WAIT_MILLIS + RAMP_SLOPE * alreadyWaitedMillis;
            }
            else {
                waitMillis = MAX_WAIT_MILLIS;
            }

            // cap on total time to not exceed it ;)
            if (alreadyWaitedMillis + waitMillis > maxTotalWaitMillis)
            {
                waitMillis = maxTotalWaitMillis - alreadyWaitedMillis;
            }

            return (long)waitMillis;
        }
    }

    [Serializable]
    public class IncompatibleClientException: Exception
    {
        public IncompatibleClientException()
        {
        }

        public String FoundVersion { get; set; }

        public String RequiredVersion { get; set; }

        public Uri InstallLink { get; set; }
    }
}
