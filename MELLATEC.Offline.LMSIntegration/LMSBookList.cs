/*
 * Models the book-list reply as a tree: an LMSBookList holds books, each book holds units, and
 * each unit holds unit parts, with JSON keys mapped onto property names. Every modified date is
 * read through CustomDateConverter. The constructors create the child lists up front, so a reply
 * that omits a list key leaves an empty list to iterate instead of null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MELLATEC.Offline.LMSIntegration
{
    public class LMSBookList
    {
        public LMSBookList()
        {
            BookList = new List<LMSBook>();
        }

        [JsonProperty(PropertyName = "status")]
        public bool Status { get; set; }
        [JsonProperty(PropertyName = "error_message")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// When the request or parsing fails, LMSIntegrationManager returns Status false with
        /// ErrorMessage set, and this list stays empty.
        /// </summary>
        [JsonProperty(PropertyName = "book_list")]
        public List<LMSBook> BookList { get; set; }
    }

    public class LMSBook
    {
        public LMSBook()
        {
            UnitList = new List<LMSBookUnit>();
        }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "open_id")]
        public int OpenId { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "picture_url")]
        public string PictureUrl { get; set; }
        /// <summary>
        /// This value is parsed with tr-TR rules, so the server must send dates in a form that
        /// culture accepts.
        /// </summary>
        [JsonProperty(PropertyName = "modified_date")]
        [JsonConverter(typeof(CustomDateConverter))]
        public DateTime ModifiedDate { get; set; }

        [JsonProperty(PropertyName = "unit_list")]
        public List<LMSBookUnit> UnitList { get; set; }
        /// <summary>
        /// This is read from the "SubeAdi" key, whose spelling differs from the property name.
        /// </summary>
        [JsonProperty(PropertyName = "SubeAdi")]
        public string SubeAd { get; set; }
    }

    public class LMSBookUnit
    {
        public LMSBookUnit()
        {
            UnitPartList = new List<LMSBookUnitPart>();
        }
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "picture_url")]
        public string PictureUrl { get; set; }
        [JsonProperty(PropertyName = "modified_date")]
        [JsonConverter(typeof(CustomDateConverter))]
        public DateTime ModifiedDate { get; set; }
        [JsonProperty(PropertyName = "unit_parts_list")]
        public List<LMSBookUnitPart> UnitPartList { get; set; }
    }

    public class LMSBookUnitPart
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// The "scorm_url" key fills PackageUrl and "temp_scorm_id" fills UnitMediaId, so match
        /// server fields by their JSON keys.
        /// </summary>
        [JsonProperty(PropertyName = "scorm_url")]
        public string PackageUrl { get; set; }
        [JsonProperty(PropertyName = "temp_scorm_id")]
        public int UnitMediaId { get; set; }
        [JsonProperty(PropertyName = "order")]
        public int Order { get; set; }
        /// <summary>
        /// Because the type is nullable, a missing or null "file_size" stays null rather than
        /// becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "file_size")]
        public double? PackageSize { get; set; }
        [JsonProperty(PropertyName = "modified_date")]
        [JsonConverter(typeof(CustomDateConverter))]
        public DateTime ModifiedDate { get; set; }
        [JsonProperty(PropertyName = "versiyon")]
        public string versiyon { get; set; }
        [JsonProperty(PropertyName = "picture_url")]
        public string PictureUrl { get; set; }
    }
}
