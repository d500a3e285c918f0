/// <summary>
/// Plain holder for a mission count and two further integer fields.
/// </summary>
public class StMissionInfo{
    public int count;
    public int hidden;
    public int temp;
};
