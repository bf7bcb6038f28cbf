/// <summary>
/// Display entry for a reward whose name, image number, position, reward type and id are fixed at
/// construction. The two description halves are public fields that stay changeable.
/// </summary>
public class U4RewardData
{
    private string _name;
    public string descriptionFirstHalf;
  	public string descriptionSecondHalf;
    
    private int _imgNum;
    private int _index;
    
    private RewardType _rewardType;
    private int _rewardId;
    
    /// <summary>
    /// Omitting nRewardId stores -1 as the id.
    /// </summary>
    public U4RewardData(string nName, string nDescFirst, string nDescSecond, int nImgNum, int nIndex, RewardType nRewardType, int nRewardId = -1)
    {
        _name = nName;
        descriptionFirstHalf = nDescFirst;
        descriptionSecondHalf = nDescSecond;
        
        _imgNum = nImgNum;
        _index = nIndex;
        
        _rewardType = nRewardType;
        _rewardId = nRewardId;
    }

    public string name
    {
        get {return _name;}
    }
    public int imgNum
    {
        get {return _imgNum;}
    }
    
    public int index
    {
        get {return _index;}
    }
    
    public RewardType rewardType
    {
        get {return _rewardType;}
    }
    
    public int rewardId
    {
        get {return _rewardId;}
    }
    
}
