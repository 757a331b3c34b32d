/*
 * A quest record: fixed definition fields plus saved progress in curValue and completeFlag. Read
 * and Write move all of them through a packet, with the enums as 32-bit values. UpdateState
 * recomputes progress from a StatisticsData snapshot, taking daily or total counters by taskType,
 * while Refresh adds an increment passed as text. Both stop once completeFlag is non-zero, and
 * CloneTo copies every field into another task.
 */
using System;

public class TaskData
{
    public enum TASK_TYPE
    {
        主线,
        日常
    }

    public TASK_TYPE taskType = TASK_TYPE.主线;
    public string id = string.Empty;
    public byte num = 0; //编号
    public string name = string.Empty;
    public string desc = string.Empty;
    public StatisticsData.INFO_TYPE type = StatisticsData.INFO_TYPE.MAX;
    /// <summary>
    /// Target text: a single number for counter tasks, or a comma-separated pair for stage and
    /// evolution tasks.
    /// </summary>
    public string dataValue = string.Empty;
    public string reward = string.Empty;
    public byte unlockLv = 0;

    //保存数据
    public int curValue = 0;
    public byte completeFlag = 0;

    public static void Read(TaskData data, ref MxNetwork.MxNwkPacket pkt)
    {
        pkt.Write((UInt32)data.taskType);
        pkt.Write(data.id);
        pkt.Write(data.num);
        pkt.Write(data.name);
        pkt.Write(data.desc);
        pkt.Write((UInt32)data.type);
        pkt.Write(data.dataValue);
        pkt.Write(data.reward);
        pkt.Write(data.unlockLv);

        pkt.Write(data.curValue);
        pkt.Write(data.completeFlag);
    }

    public static TaskData Write(ref MxNetwork.MxNwkPacket pkt)
    {
        return new TaskData
        {
            taskType = (TASK_TYPE)pkt.ReadUInt32(),
            id = pkt.ReadString(),
            num = pkt.ReadUInt8(),
            name = pkt.ReadString(),
            desc = pkt.ReadString(),
            type = (StatisticsData.INFO_TYPE)pkt.ReadUInt32(),
            dataValue = pkt.ReadString(),
            reward = pkt.ReadString(),
            unlockLv = pkt.ReadUInt8(),

            curValue = pkt.ReadInt32(),
            completeFlag = pkt.ReadUInt8(),
        };
    }

    /// <summary>
    /// For counter types, adds the parsed valueInfo to curValue and caps it at the target from
    /// dataValue, marking the task done. For example, target 10, curValue 8 and valueInfo 5 give
    /// 13, stored as 10 with completeFlag 1.
    /// </summary>
    public void Refresh (string valueInfo)
    {
        if (completeFlag > 0)
        {
            //已经完成了.
            return;
        }

        if (type.Equals(StatisticsData.INFO_TYPE.普通据点) || type.Equals(StatisticsData.INFO_TYPE.精英据点))
        {
            //系统节点
            string[] tempStr = dataValue.Split(',');
            // Needs two comma-separated parts; fewer leaves the task unchanged.
            if (tempStr.Length < 2)
                return;

            int index = Mansion.PvEStageInfo.GetUnlockIndex(byte.Parse(tempStr[0]), byte.Parse(tempStr[1]));
        }
        else
        {
            // int.Parse throws on text that is not a number, unlike the TryParse used in
            // UpdateState.
            int num = int.Parse(dataValue);
            int value = int.Parse(valueInfo);

            curValue += value;

            if (curValue >= num)
            {
                curValue = num;
                completeFlag = 1;
            }
        }
    }

    public void CloneTo (TaskData task)
    {
        task.id = id;
        task.num = num;
        task.name = name;
        task.desc = desc;
        task.taskType = taskType;
        task.type = type;
        task.dataValue = dataValue;
        task.reward = reward;
        task.unlockLv = unlockLv;

        task.curValue = curValue;
        task.completeFlag = completeFlag;
    }

    /// <summary>
    /// Replaces curValue with the current counter instead of adding to it, so repeated calls give
    /// the same result.
    /// </summary>
    public void UpdateState(StatisticsData data)
    {
        if (completeFlag != 0)
            return;

        int num = 0;
        if (type == StatisticsData.INFO_TYPE.普通据点 || type == StatisticsData.INFO_TYPE.精英据点)
        {
            string[] tempStr = dataValue.Split(',');
            if (tempStr.Length < 2)
                return;
            // A stage task completes once the stage given by the two parsed bytes has any fight
            // mark; the third argument is true for the elite type.
            FightReport.FIGHT_MARK mark = Mansion.Main.pveStageInfo.GetFightMark(byte.Parse(tempStr[0]), byte.Parse(tempStr[1]), type == StatisticsData.INFO_TYPE.普通据点 ? false : true);
            if (mark != FightReport.FIGHT_MARK.NONE)
                completeFlag = 1;
        }
        else if (type == StatisticsData.INFO_TYPE.武将进化)
        {
            string[] intStr = dataValue.Split(',');
            if (intStr.Length < 2)
                return;

            int count = int.Parse(intStr[0]);
            int star = int.Parse(intStr[1]);
            // A dataValue of "count,star" picks the counter named 武将进化到 plus the star. For
            // example, "3,10" reads 武将进化到10 and needs 3. Enum.Parse throws for a star that has no
            // such member.
            StatisticsData.INFO_TYPE t = (StatisticsData.INFO_TYPE)Enum.Parse(typeof(StatisticsData.INFO_TYPE), "武将进化到" + star.ToString());
            // Daily tasks read dayDatas; all others read totalDatas.
            if (this.taskType == TaskData.TASK_TYPE.日常)
                curValue = (int)data.dayDatas[(int)t];
            else
                curValue = (int)data.totalDatas[(int)t];

            if (curValue >= count)
                completeFlag = 1;
        }
        else
        {
            // A non-numeric target leaves the task untouched.
            if ( !int.TryParse(dataValue, out num) )
                return;
            
            if (this.taskType == TaskData.TASK_TYPE.日常)
                curValue = (int)data.dayDatas[(int)type];
            else
                curValue = (int)data.totalDatas[(int)type];

            if (curValue >= num)
                completeFlag = 1;
        }
    }
}
