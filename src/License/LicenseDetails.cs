namespace Velvevio.Dottest.Tool.App.License {
    class LicenseDetails {
        /// <summary>
        /// Value of the MaxParallelJobsLimit that is satisfied by current license
        /// </summary>
        public int MaxParallelJobsLimit {
            // Defaults to 0 until set; any int is accepted.
            get;
            set;
        }

        /// <summary>
        /// Indicates if the license is properly provided as an argument for the specific execution of the application
        /// </summary>
        public bool IsLicensed {
            // Defaults to false until set, so a fresh instance reads as unlicensed.
            get;
            set;
        }
    }
}
