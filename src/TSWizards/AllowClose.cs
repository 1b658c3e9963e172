/*
 * Close policies; AskIfNotFinish is obsolete, and Ask is the zero default.
 */
namespace TSWizards
{
	using System;

	public enum AllowClose
	{
		AlwaysAllow = 2,
		[Obsolete("Use AllowClose.Ask instead")]
		AskIfNotFinish = 1,
		Ask = 0
	}
}
