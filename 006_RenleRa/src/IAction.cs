namespace SYNETOR.Core
{
	/// <summary>
	/// A choice that can be offered to the user, such as a topic of PosUiTopicWindow.
	/// </summary>
	public interface IAction
	{
		string Name { get; set; }
		string ScriptName { get; set; }
		void Trigger();
	}
}
