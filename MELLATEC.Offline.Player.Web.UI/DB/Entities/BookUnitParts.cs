/*
 * Entity for one part of a unit, linking to its BookPackage and carrying version, size, order and
 * update-flag data.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    [Serializable]
    public class BookUnitParts
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long? Id { get; set; }
        public string Name { get; set; }
        public int versiyon { get; set; }
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long? BookUnitId { get; set; }

        /// <summary>
        /// By Entity Framework convention, PackageId is the foreign key for Package; because it is
        /// nullable, a part may have no package.
        /// </summary>
        public long? PackageId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public Nullable<double> PackageSize { get; set; }
        public string PicturePath { get; set; }

        public string PackageLink { get; set; }
        public long UnitMediaId { get; set; }

        public long? Order { get; set; }

        // merkez id si:
        public long? LmsUserId { get; set; }

        public bool IsUpdateAvailable { get; set; }

        /// <summary>
        /// Being virtual lets Entity Framework load the package lazily when proxies are enabled.
        /// </summary>
        public virtual BookPackage Package { get; set; }
    }
}
