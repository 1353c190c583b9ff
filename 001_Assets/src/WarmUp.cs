/*
 * Spawns each prefab from the pool once per name at the main camera, returning it after half a
 * second if it has IWarmed; repeat names return null.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUp
{
	public static List<string> completed = new List<string>();

	public static GameObject Up(GameObject prefab)
	{
		if (!completed.Contains(prefab.name))
		{
			completed.Add(prefab.name);
			GameObject gObj = Pool.GetItem(prefab.name, Camera.main.transform.position, Quaternion.identity);
			if(gObj != null)
			{
				MonoBehaviour mb = gObj.GetComponent<IWarmed>() as MonoBehaviour;
				if(mb != null)
				{
					mb.WaitTime(() => {
						Pool.RestoreOrDestroyItem(gObj);
					},.5f);
				}
			}
			return gObj;
		}else
			return null;
	}
}
