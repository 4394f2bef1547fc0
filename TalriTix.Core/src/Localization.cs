/*
 * Switches the UI language by building a CultureInfo from a culture name. It then assigns that
 * culture to each localized string class.
 */
using System;
using System.Globalization;

namespace TalriTix.Core
{
    public class BadLanguageException : Exception
    {
        public BadLanguageException()
            : base()
        { }
    }

    public static class Localization
    {
        public static void SetLanguage(string lang)
        {
            CultureInfo culture;
            try
            {
                culture = new CultureInfo(lang);
            }
            catch
            {
                // Every exception from the CultureInfo constructor is replaced with
                // BadLanguageException. That includes a null or unknown name. No string class is
                // changed in that case.
                throw new BadLanguageException();
            }

            SetLocalizationLanguage(culture);
        }

        /// <summary>
        /// Only the classes listed here take the new culture. A string class added elsewhere keeps
        /// its old culture until a line for it is added.
        /// </summary>
        static void SetLocalizationLanguage(CultureInfo culture)
        {
            AboutString.Culture = culture;
            BidProjectDetailString.Culture = culture;
            BidProjectsListString.Culture = culture;
            CompanyDetailString.Culture = culture;
            CompaniesListString.Culture = culture;
            ContactInfoString.Culture = culture;
            ContactListString.Culture = culture;
            DashboardString.Culture = culture;
            GeneralString.Culture = culture;
            LoginString.Culture = culture;
            MainMenuString.Culture = culture;
            NotificationDetailString.Culture = culture;
            SupportString.Culture = culture;
            InvitationString.Culture = culture;

        }
    }
}
