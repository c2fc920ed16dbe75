/*
 * One consumption record: description, time, user id, fee, trade number and type, each kept as a
 * string exactly as the constructor receives it, so fee and time are neither parsed nor formatted
 * here.
 */
namespace 文字转语音.Models
{
    public class RecordsOfConsumptionModle
    {
        public string description { get; set; }
        public string time { get; set; }
        public string userid { get; set; }
        public string fee { get; set; }
        public string tradeno { get; set; }

        public string type { get; set; }

        public RecordsOfConsumptionModle(string description, string time, string userid, string fee, string tradeno, string type)
        {
            this.description = description;
            this.time = time;
            this.userid = userid;
            this.fee = fee;
            this.tradeno = tradeno;
            this.type = type;
        }
    }
}
