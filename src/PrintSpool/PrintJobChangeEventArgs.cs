/*
 * Carries a print job's id, name and status as read-only values for a job-change event; all three
 * are set once in the constructor.
 */
using System;

namespace RalnoBex.PrintSpool
{
    public class PrintJobChangeEventArgs : EventArgs
    {
        private int _jobID;
        private string _jobName = "";
        private JOBSTATUS _jobStatus;
        
        public int JobID
        {
            get { return _jobID; }
        } 
        
        public string JobName
        {
            get { return _jobName; }
        }

        public JOBSTATUS JobStatus
        {
            get { return _jobStatus; }
        } 

        /// <summary>
        /// Stores the values as given, without any checks.
        /// </summary>
        public PrintJobChangeEventArgs(int intJobID, string strJobName, JOBSTATUS jStatus)
        {
            _jobID = intJobID;
            _jobName = strJobName;
            _jobStatus = jStatus;
        }
    }
}
