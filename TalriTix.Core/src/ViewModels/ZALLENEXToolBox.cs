/*
 * Shared helpers for copying and comparing objects through JSON, building the missing-fields
 * message, checking email and web addresses, masking typed numbers, formatting contract amounts
 * and stepping between notifications. Every masking method first calls Digits, which strips
 * non-digits and caps the length. Mask then lays those digits over a pattern. The two notification
 * helpers take the same array of ids, and any id also listed in the system array is passed over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace TalriTix.Core.ViewModels.Global
{
    public static class ZALLENEXToolBox
    {
        public static string SerializeToJSON<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string SerializeToJsonWithoutNulls<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// A deep copy made by a JSON round trip: only what Json.NET serializes survives, so
        /// JsonIgnore members such as User.UserRulesList come back as their defaults.
        /// </summary>
        public static T CloneByJson<T>(this T obj)
        {
            return JsonConvert.DeserializeObject<T>(SerializeToJSON(obj));
        }

        /// <summary>
        /// Equal only when the JSON texts match character for character. Members the serializer
        /// skips are not compared.
        /// </summary>
        public static bool IsEqualTo_ByJSON<T>(T first, T second)
        {
            return SerializeToJSON(first) == SerializeToJSON(second);
        }

        /// <summary>
        /// "A", "A and B", "A, B and C" followed by the required-fields text; null when nothing is missing.
        /// </summary>
        public static string ConcatRequiredFieldsForMessage(List<string> requiredFields)
        {
            // An empty list gives null, and a null list throws on Count.
            if (requiredFields.Count == 0)
            {
                return null;
            }
            string fields = requiredFields.Last();
            if (requiredFields.Count > 1)
            {
                // For ["A", "B", "C"] this gives "A, B", then LabelAnd, then "C". A single field
                // is used as it is.
                fields = string.Join(", ", requiredFields.Take(requiredFields.Count - 1)) + " " + GeneralString.LabelAnd + " " + fields;
            }
            return string.Format(GeneralString.LabelFeedbackRequiredFields, fields);
        }

        public static bool ValidateEmailAddress(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool ValidateUrl(string url)
        {
            return Regex.IsMatch(url, @"^(https?://)?(www\.)?[a-zA-Z0-9-]+(\.[a-zA-Z0-9-]+)+(/\S*)?$");
        }

        static string Digits(string text, int max)
        {
            // A null input counts as empty. Only the first max digits are kept, so "12-345-67890"
            // with max 9 gives "123456789".
            string digits = new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
            return digits.Length > max ? digits.Substring(0, max) : digits;
        }

        // Lays the digits over a pattern where '#' takes one digit, stopping when the digits run out.
        static string Mask(string digits, string pattern)
        {
            string masked = string.Empty;
            int next = 0;
            foreach (char c in pattern)
            {
                // Stops at the first slot after the last digit, so literal characters appear only
                // while digits remain. "123" over "(###) ###-####" gives "(123", and no digits
                // give "".
                if (next == digits.Length)
                {
                    break;
                }
                masked += c == '#' ? digits[next++] : c;
            }
            return masked;
        }

        /// <summary>
        /// US and Canadian DUNS numbers read 12-345-6789; elsewhere the digits stand as typed.
        /// </summary>
        public static string MaskDUNS(string duns, bool usFormat)
        {
            // "123456789" gives "12-345-6789". A partial entry such as "1234" gives "12-34".
            return usFormat ? Mask(Digits(duns, 9), "##-###-####") : Digits(duns, 9);
        }

        /// <summary>
        /// (123) 456-7890, and with an extension (123) 456-7890 x12.
        /// </summary>
        public static string MaskPhoneOrMobile(string phone, bool withExtension)
        {
            string digits = Digits(phone, withExtension ? 16 : 10);
            string masked = Mask(digits, "(###) ###-####");
            // With the extension allowed, up to 16 digits are kept. The first 10 fill the pattern
            // and the rest follow " x", so "123456789012" gives "(123) 456-7890 x12". Without it,
            // anything past 10 digits is dropped.
            return digits.Length > 10 ? masked + " x" + digits.Substring(10) : masked;
        }

        public static string MaskFax(string fax, bool usFormat)
        {
            // Outside the US format, up to 15 digits are kept with no pattern.
            return usFormat ? Mask(Digits(fax, 10), "(###) ###-####") : Digits(fax, 15);
        }

        public static string MaskFein(string fein)
        {
            // "123456789" gives "12-3456789".
            return Mask(Digits(fein, 9), "##-#######");
        }

        public static string companyContractLimitToFormat(string contractLimit)
        {
            string digits = Digits(contractLimit, 15);
            // The 15-digit cap keeps long.Parse within range. "1234567" gives "$1,234,567", and
            // input with no digits gives "".
            return digits.Length == 0 ? string.Empty : "$" + long.Parse(digits).ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string companyContractLimitToSave(string contractLimit)
        {
            return Digits(contractLimit, 15);
        }

        /// <summary>
        /// The position to show after a step, skipping the system notifications (their ids are in notificationsSystem).
        /// </summary>
        public static int ChangePositionSelected(int[] notificationIds, int position, int[] notificationsSystem, bool backwards)
        {
            int step = backwards ? -1 : 1;
            int next = position;
            // Walks from position in the step's direction while the id there is a system
            // notification. With ids [5, 6, 7], system [6], position 1 and forward, the walk
            // reaches index 2.
            while (next >= 0 && next < notificationIds.Length && notificationsSystem.Contains(notificationIds[next]))
            {
                next += step;
            }
            // When the walk runs off either end, it falls back to one step behind the start. With
            // ids [5, 6], system [6], position 1 and forward, the result is 0.
            return next >= 0 && next < notificationIds.Length ? next : position - step;
        }

        /// <summary>
        /// Tells whether no other user notification stands before or after the selected one.
        /// </summary>
        public static void HandleArrowNotification(ref bool firstNotification, ref bool lastNotification, int[] notificationsSystem, int[] notificationIds, int position)
        {
            // firstNotification is true when every id before position is a system one, or there
            // are none. lastNotification tests the ids after it in the same way. For ids [5, 6,
            // 7], system [5] and position 1, both are true.
            firstNotification = !notificationIds.Take(position).Any(id => !notificationsSystem.Contains(id));
            lastNotification = !notificationIds.Skip(position + 1).Any(id => !notificationsSystem.Contains(id));
        }
    }
}
