/*
 * Entity for a book unit, holding its parts in PartList; BookId is a plain value with no
 * navigation property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;


namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    [Serializable]
    public class BookUnit
    {
        /// <summary>
        /// The database does not generate Id, so it must be supplied before saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long? Id { get; set; }
        public string Name { get; set; }
        public string PicturePath { get; set; }
        public DateTime ModifiedDate { get; set; }
        public long BookId { get; set; }

        public List<MELLATEC.Offline.Player.Web.UI.DB.Entities.BookUnitParts> PartList { get; set; }

        // merkez id si:
        public long? LmsUserId { get; set; }

    }
}
