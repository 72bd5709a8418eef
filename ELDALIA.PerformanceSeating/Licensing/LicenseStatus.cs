/*
 * License states with fixed integer values: unlicensed, trial, licensed, expired and invalid.
 */
namespace ELDALIA.PerformanceSeating.Licensing;

public enum LicenseStatus
{
    Unlicensed = 0,
    Trial = 1,
    Licensed = 2,
    Expired = 3,
    Invalid = 4
}
