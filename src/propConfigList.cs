/*
 * Property-only data classes with no behaviour. propConfigList describes one prop entry: a count,
 * a name, a type, and the mission ids for receiving and consuming it, like the ids in MissionId.
 * Data holds response values, including a list of these props and the integer list
 * firstNumberList. Its ad gaps and full-screen level are strings, which fits ADConfig's setters
 * that parse text. RootObject carries an error string.
 */
using System.Collections.Generic;



public class propConfigList
    {

        public int count { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public string consumeMissionId { get; set; }
        public string receiveMissionId { get; set; }
    }

    public class Data
    {

        public string headImg { get; set; }
        public string redEnvelope { get; set; }
        public string hpLevel { get; set; }
        public List<int> firstNumberList { get; set; }
        public List<propConfigList> propConfigList { get; set; }
        public string hpIntegral { get; set; }
        public string rate { get; set; }
        public string levelIntegral { get; set; }
        public string fullScreenGap { get; set; }
        public string interScreenGap { get; set; }
        public string fullScreenLevel { get; set; }
        public int singleOpsIntegral { get; set; }
        public int levelCount { get; set; }
        public int suspendCount { get; set; }
        public int level { get; set; }
        public string reward { get; set; }
        public string newNumber { get; set; }
        public string missionId { get; set; }
        public string missionIdDouble { get; set; }
        public int firstNumber { get; set; }
        public string redEnvelopeAdd { get; set; }
        public string redEnvelopeCurrent { get; set; }
        public int addMoneyType { get; set; }
        public string withdrawDiff { get; set; }
        public string reqMissionId { get; set; }
        public bool suspenseStatus { get; set; }
        public bool levelStatus { get; set; }
        public string integral { get; set; }
        public bool canReceive { get; set; }
        public int type { get; set; }
    }

    public partial class RootObject
    {
        public string error { get; set; }
    }
