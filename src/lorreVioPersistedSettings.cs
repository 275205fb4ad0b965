/*
 * Keeps two user-scoped values through the .NET application settings system: a lorreVioSettings
 * object and a 64-bit update time.
 */
using System;
using System.Configuration;

namespace brariNo
{
    public class lorreVioPersistedSettings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        public lorreVioSettings Settings { 
            get { return (lorreVioSettings)this["Settings"]; }
            set { this["Settings"] = value; }
        }

        [UserScopedSetting]
        public Int64 LastUpdateTime
        {
            // Any failure reading or casting the stored value yields 0.
            get { try { return (long)this["LastUpdateTime"]; } catch { return 0; }  }
            set { this["LastUpdateTime"] = value; }
        }
    }
}
