namespace UpdateHandler.Models
{
    public class DownloadInfoModel
    {
        #region Attributes

        /// <summary>
        /// Gets or sets the download info.
        /// </summary>
        /// <value>The info.</value>
        public DbDownloadProgressType Info
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>The progress.</value>
        public int progress
        {
            get;
            set;
        }
        #endregion

        #region Enumurators
        /// <summary>
        /// Db download progress type.
        /// </summary>
        public enum DbDownloadProgressType
        {
            ///<summary>
            /// The started.
            /// </summary>
            DownloadStarted,
            /// <summary>
            /// The download progress.
            /// </summary>
            DownloadProgress,
            /// <summary>
            /// The download error.
            /// </summary>
            DownloadError,
            /// <summary>
            /// The download successful.
            /// </summary>
            DownloadSuccessful,
            /// <summary>
            /// The download cancelled.
            /// </summary>
            DownloadCancelled,
        }
        #endregion
    }
}
