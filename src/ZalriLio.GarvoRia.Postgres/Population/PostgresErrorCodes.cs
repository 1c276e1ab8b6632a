/*
 * Names standard SQLSTATE codes as string constants for comparison with DbException.SqlState. It
 * also defines regexes that recognise an error class from a code's leading two characters, plus an
 * extension method that tests an exception against such a class.
 */
using System.Data.Common;
using System.Text.RegularExpressions;

namespace ZalriLio.GarvoRia.Postgres.Population;

public static class PostgresErrorCodes
{
	public const string FeatureNotSupported = "0A000";
	public const string InvalidAuthorizationSpecification = "28000";
	public const string InvalidPassword = "28P01";
	public const string FailedBecauseDependentObjectsStillExist = "2BP01";
	public const string SqlModifyingSqlDataNotPermitted = "2F002";
	public const string SqlProhibitedSqlStatementAttempted = "2F003";
	public const string SqlReadingSqlDataNotPermitted = "2F004";
	public const string ExternalModifyingSqlDataNotPermitted = "38002";
	public const string ExternalProhibitedSqlStatementAttempted = "38003";
	public const string ExternalReadingSqlDataNotPermitted = "38004";
	public const string TransactionRollbackSerializationFailure = "40001";
	public const string SyntaxError = "42601";
	public const string UndefinedObject = "42704";
	public const string DuplicateObject = "42710";
	public const string InvalidForeignKey = "42830";
	public const string UndefinedFunction = "42883";
	public const string DuplicateClass = "42P07";
	public const string InvalidTableDefinition = "42P16";
	public const string FdwOutOfMemory = "HV001";
	public const string FdwTooManyHandles = "HV014";
	public const string FdwUnableToEstablishConnection = "HV00N";

	/// <summary>
	/// A null SqlState returns false without consulting the regex. For example, "42P07"
	/// (DuplicateClass) satisfies ErrorClassSyntaxOrAccessRuleViolation.
	/// </summary>
	public static bool MatchesErrorClass(this DbException exception, Regex errorClass) =>
		exception.SqlState != null && errorClass.IsMatch(exception.SqlState);
	/// <summary>
	/// Each pattern is a two-character class prefix followed by three arbitrary characters, so
	/// "08006" matches this connection-exception class.
	/// </summary>
	public static readonly Regex ErrorClassConnectionException = new Regex("08...");
	public static readonly Regex ErrorClassFeatureNotSupported = new Regex("0A...");
	public static readonly Regex ErrorClassInvalidAuth = new Regex("28...");
	public static readonly Regex ErrorClassDependentThingsStillExist = new Regex("2B...");
	public static readonly Regex ErrorClassSyntaxOrAccessRuleViolation = new Regex("42...");
	/// <summary>
	/// These last four patterns lack the ErrorClass prefix in their names but are used the same way
	/// through MatchesErrorClass.
	/// </summary>
	public static readonly Regex InsufficientResources = new Regex("53...");
	public static readonly Regex OperatorIntervention = new Regex("57...");
	public static readonly Regex SystemErrors = new Regex("58...");
	public static readonly Regex InternalError = new Regex("XX...");
}
