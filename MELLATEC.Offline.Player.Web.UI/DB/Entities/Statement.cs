/*
 * Entity holding a statement as a JSON string, with its user id and creation time; by convention,
 * the long Id is the key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace MELLATEC.Offline.Player.Web.UI.DB.Entities
{
    public class Statement
    {
        public long Id { get; set; }
        public DateTime created_date { get; set; }
        public string statement_json { get; set; }
        public long user_id { get; set; }

    }
}
