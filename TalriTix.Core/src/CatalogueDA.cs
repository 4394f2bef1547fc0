/*
 * Static lookup calls for the catalogue lists that the editors choose from: countries and their
 * states, internal offices, organizations, qualifications and time zones. Each call gives
 * DACall.Send three things: a GET on an API path that carries the current user's passport key, the
 * JSON key the list sits under, and a fresh response. Send fills that response and turns failures
 * and empty lists into its status. The two Find helpers search a list that was already fetched, so
 * they send no request.
 */
using System.Collections.Generic;
using TalriTix.Core.Providers;

namespace TalriTix.Core
{
    public static class CountryDA
    {
        public static Response<List<Country>> GetCountries()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("country?PassportKey={0}", User.Instance.passportKey)), "countries", new Response<List<Country>>());
        }

        public static Response<List<State>> GetCountryStates(string countryKey)
        {
            // DACall.Url URL-encodes the country key before it goes into the path, so a key with
            // spaces or slashes stays a single path segment.
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("country/{0}/state?PassportKey={1}", countryKey, User.Instance.passportKey)), "states", new Response<List<State>>());
        }

        public static Country FindCountryByKey(List<Country> countries, string countryKey)
        {
            // List.Find returns the first country whose key matches exactly (ordinal,
            // case-sensitive), or null when none does. A null list throws.
            return countries.Find(c => c.countryKey == countryKey);
        }
    }

    public static class InternalOfficeDA
    {
        public static Response<List<InternalOffice>> GetOffices()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("internalOffice?PassportKey={0}", User.Instance.passportKey)), "internalOffices", new Response<List<InternalOffice>>());
        }

        public static InternalOffice FindOfficeByKey(List<InternalOffice> offices, string internalOfficeKey)
        {
            return offices.Find(o => o.internalOfficeKey == internalOfficeKey);
        }
    }

    public static class OrganizationDA
    {
        public static Response<List<string>> GetOrganizations()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("organization?PassportKey={0}", User.Instance.passportKey)), "organizations", new Response<List<string>>());
        }
    }

    public static class QualificationDA
    {
        public static Response<List<Qualification>> GetQualifications()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("qualification?PassportKey={0}", User.Instance.passportKey)), "qualifications", new Response<List<Qualification>>());
        }
    }

    public static class TimeZoneDA
    {
        public static Response<List<ZALLENEXTimeZone>> GetTimeZones()
        {
            return DACall.Send(() => WebResponseProvider.Get(DACall.Url("timeZone?PassportKey={0}", User.Instance.passportKey)), "timeZones", new Response<List<ZALLENEXTimeZone>>());
        }
    }
}
