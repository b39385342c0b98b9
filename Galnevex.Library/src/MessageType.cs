/*
 * Kinds of message box: information, yes/no, yes/no/cancel, warning and error.
 */
namespace Galnevex.Library
{
	public enum MessageType
	{
		Information = 0,

		QuestionYesNo = 1,

		QuestionYesNoCancel = 2,

		Warning = 3,

		Error = 4
	}
}
