/*
 * Builds a flat name-to-value map of device, operating system, graphics, processor, application
 * and screen properties read from Unity's SystemInfo, Application and Screen, or returns null if
 * reading any of them throws.
 */
namespace Assets.Scripts.Game.Net
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	/// <summary>
	/// Collects the device infromation to send it to the server.
	/// </summary>
	internal static class DeviceInformation
	{
		/// <summary>
		/// Tries to get device inforomation.
		/// </summary>
		/// <returns>The device information or null.</returns>
		public static Dictionary<string, object> GatherDeviceInformation()
		{
			// Any exception while reading the properties is caught here, so callers never see it
			// and must instead handle a null result.
			try
			{
				// Values keep their Unity types, such as enums for Platform and ScreenOrientation,
				// except ProcessorCount, which is narrowed to short.
				return new Dictionary<string, object>
					{
						{"DeviceModel", SystemInfo.deviceModel},
						{"DeviceName", SystemInfo.deviceName},
						{"DeviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier},
						{"OperatingSystem" , SystemInfo.operatingSystem},

						{"GraphicsDeviceName", SystemInfo.graphicsDeviceName},
						{"GraphicsDeviceId", SystemInfo.graphicsDeviceID},
						{"GraphicsDeviceVendorId", SystemInfo.graphicsDeviceVendorID},

						{"ProcessorName", SystemInfo.processorType},
						{"ProcessorCount", (short)SystemInfo.processorCount},
						{"ProcessorType", SystemInfo.processorType},

						{"UnityVersion", Application.unityVersion},
						{"InternetReachability", Application.internetReachability},
						{"Platform", Application.platform},
						{"SystemLanguage", Application.systemLanguage},

						{"ScreenResolutionWidth", Screen.currentResolution.width},
						{"ScreenResolutionHeight", Screen.currentResolution.height},
						{"ScreenDpi", Screen.dpi},
						{"ScreenSleepTimeout", Screen.sleepTimeout},
						{"ScreenOrientation", Screen.orientation}
					};
			}
			catch (Exception exception)
			{
				// The exception is logged to the Unity console before returning.
				Debug.LogException(exception);

				return null;
			}
		}
	}
}
