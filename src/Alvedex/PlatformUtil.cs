using UnityEngine;

namespace Alvedex
{
	/// <summary>
	/// The platform the game runs on. In the editor Application.platform is the editor's, so the
	/// device flags are all false there.
	/// </summary>
	public static class PlatformUtil
	{
		public static bool isEditor
		{
			get { return Application.isEditor; }
		}

		public static bool isWeb
		{
			get { return Application.platform == RuntimePlatform.WebGLPlayer; }
		}

		public static bool isAndroid
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static bool isIPhone
		{
			get { return Application.platform == RuntimePlatform.IPhonePlayer; }
		}
	}
}
