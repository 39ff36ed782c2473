using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.MsgFinder.Common.Model.DataObjects;
using Welvalia.MsgFinder.Common.Model.Entities;
using Newtonsoft.Json;

namespace Welvalia.MsgFinder.Common.Model
{
    /// <summary>
    /// Preferences are stored as a JSON string on TUser and always read back with non-null language
    /// and dictionary fields.
    /// </summary>
    public static class UserExtensions
    {
        /// <summary>
        /// Fetches the object UserPreferences from the property TUser.Preferences.
        /// </summary>
        /// <param name="user"></param>
        /// <returns>Returns a UserPreferences object with its fields set to the InitNullUserPreference function's return values of their fields.</returns>
        public static UserPreferences UnpackUserPreferences(this TUser user)
        {
            UserPreferences unpackedUserPreferences = new UserPreferences();

            try
            {
                // A null Preferences string leaves the default object in place; a JSON "null"
                // literal deserializes to null, which InitNullUserPreferences replaces.
                if (user.Preferences != null)
                    unpackedUserPreferences = JsonConvert.DeserializeObject<UserPreferences>(user.Preferences);

                return InitNullUserPreferences(unpackedUserPreferences);
            }
            catch (JsonReaderException) //Catch the exception when user doesn't have any stored preferences yet 
            {
                // Malformed JSON falls back to the object as it was before deserializing, so
                // unreadable stored preferences read as defaults.
                return InitNullUserPreferences(unpackedUserPreferences);
            }

        }

        /// <summary>
        /// When fetching the UILanguage, ShownTextLanguages and ShownTipTypes it can be null.
        /// This function sets these values to default. (default is "" and empty dictionaries)
        /// </summary>
        /// <param name="userPreferences"></param>
        /// <returns></returns>
        private static UserPreferences InitNullUserPreferences(UserPreferences userPreferences)
        {
            // The null-conditionals below matter only when the input is null; otherwise each field
            // keeps its value unless null.
            var newUserPreferences = userPreferences ?? new UserPreferences();

            newUserPreferences.UILanguage = userPreferences?.UILanguage ?? "";
            newUserPreferences.ShownTextLanguages = userPreferences?.ShownTextLanguages ?? new Dictionary<int, bool>();
            newUserPreferences.ShownTipTypes = userPreferences?.ShownTipTypes ?? new Dictionary<int, bool>();

            return newUserPreferences;
        }

        /// <summary>
        /// This function serializes the UserPreferences object and sets the string value of the user preferences to this.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="userPreferencesDto"></param>
        private static void PackAndSetUserPreferences(this TUser user, UserPreferences userPreferencesDto)
        {
            // A null object leaves the stored string unchanged rather than writing "null".
            if (userPreferencesDto == null) return;

            user.Preferences = JsonConvert.SerializeObject(userPreferencesDto);
        }
        /// <summary>
        /// Read-modify-write: the setter receives fully initialized preferences, so it can index
        /// the dictionaries without null checks, and the whole object is reserialized afterwards.
        /// </summary>
        public static void SetUserPreference(this TUser user, Action<UserPreferences> userPreferenceSetter)
        {
            UserPreferences userPreferences = user.UnpackUserPreferences();
            userPreferenceSetter(userPreferences);
            user.PackAndSetUserPreferences(userPreferences);
        }
    }
}
