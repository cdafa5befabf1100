/*
 * Runs a map gate that characters walk to, enter and use to move to another scene. Booking queues
 * the character on the gate's wait place and returns the gate's position as the destination.
 * Entering succeeds only when the character may change scene. The target scene is the action id
 * minus GameScene.actIdFlag: NPCs leave as soon as the action starts, and players leave when it
 * stops for any reason other than ActEnd.
 */
using GameAvatar;
using UnityEngine;

//地图大门
public class Gateway : Goods
{
	/// <summary>
	/// Only value saved and loaded, so _onSave and _onLoad must keep this single boolean in step.
	/// </summary>
	public bool isRight = true;

	public Gateway()
	{
		m_type = Type.GATEWAY;
		partId = -1;
	}

	void Start() 
	{
		// Adds the one place bound to this gate only when none exist yet.
		if (userPlaceList.Count == 0)
		{
			userPlaceList.Add(new UserPlace());
			userPlaceList[0].goods = this;
		}
	}

	void Update() {

	}

	public override Vector3 bookPlace(Character user, bool special = false)
	{
		user.actController.stopAction(ActionController.InterruptType.ActEnd, true);
		// Skips duplicates so repeated booking doesn't queue a character twice.
		if (!m_waitPlace.bookList.Contains(user))
		{
			m_waitPlace.bookList.Add(user);
		}

		user.targetPlace = m_waitPlace;

		return this.transform.position;
	}

	public override bool enter(Character user, bool skipAnim = false)
	{
		user.cancelBook();
		// The booking is cancelled even when entry is refused.
		if (user.canChangeScene == false)
		{
			user.say("还不能离开这里...", 0);
		    return false;
		}

		user.currentEnterGoods = this;
		user.onEnterGoods(this);
		return true;
	}

	public override void leave(Character user)
	{
		user.onLeaveGoods(this);
		user.currentEnterGoods = null;
	}

	public override void onActionStart(Action act, Character user)
	{
		if (user is Npc)
		{
			user.currentEnterGoods = null;
			// For example, ActionId equal to actIdFlag plus 3 targets scene 3.
			user.leaveScene(GameWorldManager.instance.sceneManager.findScene(act.data.ActionId - GameScene.actIdFlag));
		}
		else
		{
			// onActionStop ignores ActEnd, so a player leaves only when the action is interrupted
			// another way.
			user.actController.stopAction(ActionController.InterruptType.ActEnd, true);
		}
	}

    public override void onActionStop(Action act, Character user, ActionController.InterruptType interruptType)
	{
		if (user is Player && interruptType != ActionController.InterruptType.ActEnd)
		{
			user.leaveScene(GameWorldManager.instance.sceneManager.findScene(act.data.ActionId - GameScene.actIdFlag));
		}
	}
    
    protected override void _onLoad(System.IO.BinaryReader reader)
    {
		isRight = reader.ReadBoolean();    
	}

    protected override void _onSave(System.IO.BinaryWriter writer)
    {
		writer.Write(isRight);
	}
}
