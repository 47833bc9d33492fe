/*
 * Book entity whose units load through a navigation list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    [Serializable]
    public class Book
    {
        /// <summary>
        /// The key is not generated by the database, so each Book must be given its Id before
        /// saving.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64? Id { get; set; }
        public string Name { get; set; }
        public string PicturePath { get; set; }
        public DateTime ModifiedDate { get; set; }
        public Int64? OpenId { get; set; }
        public Int64? LmsUserId { get; set; }
        public virtual List<BookUnit> UnitList { get; set; }
    }
}
