/*
 * Plain records that ExportInfo serializes to JSON through their public fields. Each record holds
 * a position, plus rotation angles for ornaments and an id for items.
 */
using UnityEngine;


public class BaseInfo{
	public string name;

	public float x, y, z;
	public BaseInfo(string name, float x, float y, float z)
	{
		this.name = name;
		this.x = x;
		this.y = y;
		this.z = z;
	}
}

public class OrnamentInfo : BaseInfo{
	public float aX, aY, aZ;

	public OrnamentInfo(string name, float x, float y, float z, float aX, float aY, float aZ) : base(name, x, y, z)
	{
		this.aX = aX;
		this.aY = aY;
		this.aZ = aZ;
	}
}

public class ItemInfo : BaseInfo{
	public int id;

	public ItemInfo(string name, float x, float y, float z, int helpId): base(name, x, y, z)
	{
		id = helpId;
	}
}
