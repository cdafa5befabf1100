/// <summary>
/// An Action.tbl row offered by a part: ownerPart provides it, managerPart manages it (the goods
/// itself, or the gateway).
/// </summary>
public class Action
{
    public TBL_Action data;
    public Part ownerPart;
    public Part managerPart;

    public Action(TBL_Action data, Part ownerPart, Part managerPart)
    {
        this.data = data;
        this.ownerPart = ownerPart;
        this.managerPart = managerPart;
    }
}
