/*
 * Configuration contract read by the BaseAuthManager constructor, plus the enums for confirmation
 * policy and code style.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using System;

namespace SYSATIX.AUTH.Core.OM
{
    public interface IAuthConfiguration
    {
        AccountConfirmationMode AccountConfirmationMode { get; set; }
        CodeGenerationMode CodeGenerationMode { get; set; }
        String CrossPwd { get; set; }
        IHashingObject HashingObject { get; set; }
        string PasswordValidationRegex { get; set; }
        string ConfirmationCodeGeneratorRegex { get; set; }
    }

    public enum AccountConfirmationMode
    {
        AlwaysConfirmed,
        ConfirmationMandatory
    }

    /// <summary>
    /// Picks the CodeGenerator call for confirmation codes, used only when no generator regex is
    /// set.
    /// </summary>
    public enum CodeGenerationMode
    {
        OnlyDigit,
        DigitAndChar,
        DigitAndSpecialChar
    }
}
