/*
 * Serialisable pairing of a target and a method name, sent through SendMessage only in play mode
 * when both are set; a missing receiver is ignored.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target;
		public string MethodName=string.Empty;

		public void Execute( Object Sender=null )
		{
			if (HasCallback() && Application.isPlaying)
				Target.gameObject.SendMessage (MethodName, Sender, SendMessageOptions.DontRequireReceiver);
		}

		public bool HasCallback()
		{
			return Target != null && !string.IsNullOrEmpty(MethodName);
		}
	}
}
