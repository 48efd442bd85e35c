/*
 * Forwards custom exception reports to Crashlytics, using the exception type's name as the report
 * type.
 */
using System.Diagnostics;
using MelriLor.Core.Storage;

public class CrashlyticsCustomExceptionLogging : ACustomExceptionLogging
{
	public override void LogCustomException(CustomExceptionType exceptionType, string info, StackTrace trace)
	{
		Fabric.Crashlytics.Crashlytics.RecordCustomException(exceptionType.ToString(), info, trace);
	}
}
