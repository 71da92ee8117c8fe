/*
 * Lists named validation kinds covering names, paths, strings and ranges.
 */
namespace AppcmdUI
{
    public enum ValidationTypeType { ApplicationPoolName, SiteName, ApplicationPath, VirtualDirectoryPath, NonEmptyString, RequireTrimmedString, TimeSpanRange, IntegerRange };
}
