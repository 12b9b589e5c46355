using System;

namespace digiCentral.DataStore
{
    /// <summary>
    /// Shape of a download task; the Response fields hold the certificate and signature exchange
    /// for the task.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// ID must be the same as the TASK_ID value in the task file
        /// </summary>
        int ID { get; set; }
        /// <summary>
        /// Serial number of the receiving device; also marks which tasks bound each other's due
        /// period.
        /// </summary>
        string SerialNumber { get; set; }
        /// <summary>
        /// Connection to the host computer is attempted during the period 
        /// starting at this time and ending at the start time of the next 
        /// task for the same receiver.
        /// </summary>
        DateTime DateDue { get; set; }
        /// <summary>
        /// Digital certificate of the host computer.
        /// </summary>
        string Response1 { get; set; }
        /// <summary>
        /// Digital certificate of the device.
        /// </summary>
        string Response2 { get; set; }
        /// <summary>
        /// Signature by the host of the Task_ID, Response1 and Response2 fields (in this order).
        /// </summary>
        string Response3 { get; set; }
        /// <summary>
        /// Signature by the device of the Task_ID, Response1 and Response2 fields (in this order).
        /// </summary>
        string Response4 { get; set; }
        /// <summary>
        /// Reserved for future use.
        /// </summary>
        string Response5 { get; set; }
        /// <summary>
        /// Message(s) to be sent to the host(s).
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// Set to true to if the download request was generated automatically 
        /// from the VUStatus which was sent in the previous session.
        /// </summary>
        bool Automatic { get; set; }
        /// <summary>
        /// Download request.
        /// </summary>
        DownloadSetting DownloadSetting { get; set; }
        /// <summary>
        /// Date that the task had been downloaded
        /// </summary>
        DateTime DateDelivered { get; set; }
        /// <summary>
        /// Date that the task was successfully completed.
        /// </summary>
        DateTime DateCompleted { get; set; }
        /// <summary>
        /// Any response from task execution
        /// </summary>
        string Response { get; set; }
        /// <summary>
        /// Error code returned by task execution
        /// </summary>
        byte[] ErrorCode { get; set; }
    }
}
