/*
 * A plain holder of four settable strings naming a package, its software and hardware versions and
 * a device code; it has no logic, defaults or validation, so any of them may be null.
 */
namespace UpdateHandler.Models
{
    public class AppCheckerModel
    {
        #region Attributes


        /// <summary>
        /// Gets or sets the package name.
        /// </summary>
        /// <value>The package name.</value>
        public string PackageName
        {
            get;
            set;
        }

        public string SoftwareVersion
        {
            get;
            set;
        }

        public string HardwareVersion
        {
            get;
            set;
        }
        public string DeviceCode
        {
            get;
            set;
        }

        #endregion
    }
}
