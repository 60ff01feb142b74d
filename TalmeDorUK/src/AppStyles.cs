/*
 * Reads one style setting by key from a settings list and can split its value on '|' into an
 * array, e.g. "a|b" into two parts.
 */
using System;
using System.Linq;
using TalmeDor.UK.Models;
using TalmeDor.UK.Utilities;
using TalmeDor.UK.BusinessLogic;
using Xamarin.Forms;
using Convert = System.Convert;

namespace TalmeDor.UK
{
    internal partial class AppStyles
    {
        private string[] MapSettingValues(SettingsDTO stylesSettings, string settingKey)
        {
            return GetSettingsValue(stylesSettings, settingKey).Split('|');
        }

        private string GetSettingsValue(SettingsDTO stylesSettings, string settingKey)
        {
            // The key must be present in the list; if several entries share it, the first one is
            // used.
            return stylesSettings.Settings.Where(x => x.SettingsKey == settingKey).FirstOrDefault().SettingsValue;
        }
    }
}
