/*
 * Declares two serializable enums for choosing how a user logs on. Each member has display text
 * from EnumDisplayAttribute, and each enum names LogonMethodConverter as its type converter.
 */
using System;
using System.ComponentModel;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Plugins.CitrixPlugin
{
    [Serializable]
    [TypeConverter(typeof (LogonMethodConverter))]
    public enum LogonMethod
    {
        [EnumDisplayAttribute("Prompt user")] prompt,
        [EnumDisplayAttribute("Pass-through authentication")] sson
    };

    [Serializable]
    [TypeConverter(typeof (LogonMethodConverter))]
    public enum LogonMode
    {
        [EnumDisplayAttribute("Prompt user")] PromptUser,
        [EnumDisplayAttribute("Pass-through authentication")] PassThrough
    };
}
