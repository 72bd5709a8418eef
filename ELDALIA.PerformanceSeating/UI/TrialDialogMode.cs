/*
 * Three dialog modes: an active trial, and expired trials that are either local or registered.
 */
using System.Windows;
using System.Windows.Controls;
using ELDALIA.PBRevitUtils;
using ELDALIA.PBUtils;

namespace ELDALIA.PerformanceSeating.UI;

public enum TrialDialogMode
{
    ActiveTrial,
    ExpiredLocal,
    ExpiredRegistered
}
