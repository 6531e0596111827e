/*
 * Contract for settings pages to populate, validate and commit their values, each reporting
 * success.
 */
using System;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    public interface ISettingsPage
    {
        bool PopulateSettings();

        bool ValidateSettings();

        bool CommitSettings();
    }
}
