using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class SpriteDrawLayerComparer : IComparer<Sprite> 
{
	/// <summary>
	/// Higher layers sort later. Within one layer, the larger Z sorts first.
	/// </summary>
	int IComparer<Sprite>.Compare(Sprite s1, Sprite s2)
	{

		if(s1.drawLayer > s2.drawLayer)
		{
			return 1;
		}
		else if(s1.drawLayer < s2.drawLayer)
		{
			return -1;
		}
		// we don't have the same z for each sprite anymore.
		// this allows us to specify draw order inside a layer
		else if(s1.GetZ() < s2.GetZ())
		{
			return 1;
		}
		else if(s1.GetZ() > s2.GetZ())
		{
			return -1;
		}
		else
		{
			return 0;
		}

	}
}
