/*
 * Models the Login reply, mapping JSON keys onto properties, with dates read through
 * CustomDateConverter. When the request fails, Login returns an instance with only Status and
 * ErrorMessage set and the rest left at their defaults.
 */
using System;
using Newtonsoft.Json;

namespace MELLATEC.Offline.LMSIntegration
{
    public class LMSUser
    {
        [JsonProperty(PropertyName = "status")]
        public bool Status { get; set; }
        [JsonProperty(PropertyName = "error_message")]
        public string ErrorMessage { get; set; }
        [JsonProperty(PropertyName = "user_id")]
        public int UserId { get; set; }
        [JsonProperty(PropertyName = "name_surname")]
        public string NameSurname { get; set; }
        [JsonProperty(PropertyName = "email")]
        public string Mail { get; set; }
        [JsonProperty(PropertyName = "logout_date")]
        [JsonConverter(typeof(CustomDateConverter))]
        public DateTime? LogoutDate { get; set; }
        [JsonProperty(PropertyName = "user_type")]
        public int UserType { get; set; }
        [JsonProperty(PropertyName = "program_date")]
        [JsonConverter(typeof(CustomDateConverter))]
        public DateTime? vers_no { get; set; }
        [JsonProperty(PropertyName = "program_url")]
        public string ver_url { get; set; }
    }
}
