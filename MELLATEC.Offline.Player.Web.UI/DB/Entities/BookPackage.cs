/*
 * Entity for a package path and whether that package has been downloaded.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    [Serializable]
    public class BookPackage
    {
        /// <summary>
        /// The database does not generate Id, so it must be set before saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long? Id { get; set; }
        public string PackagePath { get; set; }
        public bool IsDownloaded { get; set; }
    }
}
