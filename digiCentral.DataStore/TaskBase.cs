/*
 * Abstract task record implementing ITask with plain auto-properties; derived classes supply the
 * Delivered hook.
 */
using System;

namespace digiCentral.DataStore
{
    public abstract class TaskBase : ITask
    {
        public TaskBase()
        {
            // ErrorCode starts as three zero bytes, so it is not null unless it is reassigned.
            ErrorCode = new byte[3];
        }

        public abstract void Delivered();
        public int ID { get; set; }
        public string SerialNumber { get; set; }
        public DateTime DateDue { get; set; }
        public string Response1 { get; set; }
        public string Response2 { get; set; }
        public string Response3 { get; set; }
        public string Response4 { get; set; }
        public string Response5 { get; set; }
        public string Message { get; set; }
        public bool Automatic { get; set; }
        /// <summary>
        /// DownloadSetting is not created here, so it stays null unless it is assigned.
        /// </summary>
        public DownloadSetting DownloadSetting { get; set; }
        public DateTime DateDelivered { get; set; }
        public DateTime DateCompleted { get; set; }
        public string Response { get; set; }
        public byte[] ErrorCode { get; set; }
    }
}
