/// <summary>
/// Item kinds in the numbering of the item tables and the server (ItemMetaData.itemtypeForParse).
/// </summary>
public enum EItemKindType{
	Undefined = -1,
	BeforeGame = 0,
	InGame = 1,
	AfterGame = 2,
	Other = 3,
};
