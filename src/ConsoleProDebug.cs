/*
 * Sends Debug.Log messages with an extra line starting with CPAPI and a command object (Filter,
 * Watch or Search), so a console reading the log can act on them.
 */
using UnityEngine;


#region Console Pro Debug
public static class ConsoleProDebug
{
	public static void Clear()
	{

	}
	public static void LogToFilter(string inLog, string inFilterName)
	{
		Debug.Log(inLog + "\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"" + inFilterName + "\"}");
	}
	public static void Watch(string inName, string inValue)
	{
		Debug.Log(inName + " : " + inValue + "\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"" + inName + "\"}");
	}
	public static void Search(string inText)
	{
		Debug.Log("\nCPAPI:{\"cmd\":\"Search\" \"text\":\"" + inText + "\"}");
	}
}
#endregion
