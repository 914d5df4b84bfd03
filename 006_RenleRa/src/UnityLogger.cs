/*
 * Sends logger lines, formatted by the inherited Line, to the Unity console: errors as errors,
 * warnings as warnings, and all other entries only when SYNETORGlobals.Debugging is set.
 */
using Lanlavel.Base;
using Lanlavel.Base.Interfaces;

using UnityEngine;

internal class UnityLogger : StandardLogger {
	public UnityLogger()
	{
	}
	public override void Log( LoggerEntryType type, ObjectID oid, string format, object[] args )
	{
		string text = this.Line( type, oid, format, args );
		if (type == LoggerEntryType.Error)
		{
			UnityEngine.Debug.LogError(text);
			return;
		}
		if (type != LoggerEntryType.Warning)
		{
			if (SYNETORGlobals.Debugging)
			UnityEngine.Debug.Log(text);
			return;
		}
		UnityEngine.Debug.LogWarning(text);
	}
}
