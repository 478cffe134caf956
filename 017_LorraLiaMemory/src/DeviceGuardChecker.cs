/*
 * Reports the machine's Windows version, firmware type and several Windows security settings as
 * values and display strings. Code integrity and Secure Boot are read through
 * NtQuerySystemInformation from ntdll, and the firmware type through GetFirmwareType from
 * kernel32. Each native query is wrapped in try/catch so that failures turn into a fallback value
 * instead of an exception. DeviceGuardInfo.Query builds a Device Guard snapshot from the code
 * integrity check alone. GetVulnerableDriverBlocklistStatus then derives the driver blocklist
 * status from such a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace LorraLia.Memory;

public static class DeviceGuardChecker
{
    /// <summary>
    /// The firmware type is only queried when the reported major version is 10 or higher; for
    /// anything lower the text shows "N/A" and GetFirmwareType is not called.
    /// </summary>
    public static string GetOsDetails()
    {
        return $"{GetWindowsEdition()}, System Firmware Type: {(Environment.OSVersion.Version.Major >= 10 ? GetSystemFirmwareType() : "N/A")}";
    }

    public static string GetWindowsEdition()
    {
        return Environment.OSVersion.VersionString;
    }

    /// <summary>
    /// NTSTATUS zero; callers treat any other status from NtQuerySystemInformation as "not enabled"
    /// rather than as an error.
    /// </summary>
    private const uint STATUS_SUCCESS = 0;

    /// <summary>
    /// Every failure path, whether a false return, an unmapped code or a thrown exception,
    /// collapses to "Unknown".
    /// </summary>
    private static string GetSystemFirmwareType()
    {
        try
        {
            if (!GetFirmwareType(out uint firmwareType))
            {
                return "Unknown";
            }

            // Only codes 1 and 2 are named; 0 and anything above 2 fall to "Unknown".
            return firmwareType switch
            {
                1 => "BIOS",
                2 => "UEFI",
                _ => "Unknown"
            };
        }
        catch
        {
            return "Unknown";
        }
    }

    private const int SystemCodeIntegrityInformation = 103;

    private const int CODEINTEGRITY_OPTION_ENABLED = 0x01;

    /// <summary>
    /// Eight bytes: a four-byte length field followed by a four-byte option flag word.
    /// </summary>
    private const int BUFFER_LENGTH = 8;

    /// <summary>
    /// Returns false both when code integrity is off and when the query fails or throws, so false
    /// does not distinguish "disabled" from "could not tell".
    /// </summary>
    public static bool IsCiEnabled()
    {
        try
        {
            byte[] outputBuffer = new byte[BUFFER_LENGTH];
            // Stores 8 in the first four bytes, the structure's length field, which the native
            // call expects to be set before it fills the buffer.
            _ = BitConverter.TryWriteBytes(outputBuffer, BUFFER_LENGTH);

            uint status = NtQuerySystemInformation(SystemCodeIntegrityInformation, outputBuffer, BUFFER_LENGTH, out _);
            // Reads the flag word at offset 4 and tests bit 0; for example, flags 0x0000000B give
            // 0x0B & 1 = 1, so true, while 0x0000000A gives false.
            return status == STATUS_SUCCESS && (BitConverter.ToInt32(outputBuffer, 4) & CODEINTEGRITY_OPTION_ENABLED) != 0;
        }
        catch
        {
            return false;
        }
    }

    public static DeviceGuardInfo GetDeviceGuardInfo() => DeviceGuardInfo.Query();

    private const int SystemSecureBootInformation = 145;
    /// <summary>
    /// Two bytes: the first says whether Secure Boot is enabled, the second whether it is
    /// supported; only the first is read.
    /// </summary>
    private const int SYSTEM_SECUREBOOT_INFORMATION_SIZE = 2;

    /// <summary>
    /// A failed query status or a zero first byte both give false; null is returned only when the
    /// call throws, for example when the entry point cannot be resolved.
    /// </summary>
    public static bool? IsSecureBootEnabled()
    {
        try
        {
            byte[] output = new byte[SYSTEM_SECUREBOOT_INFORMATION_SIZE];
            uint status = NtQuerySystemInformation(SystemSecureBootInformation, output, SYSTEM_SECUREBOOT_INFORMATION_SIZE, out _);

            return status == STATUS_SUCCESS && output[0] != 0;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the NTSTATUS as an unsigned value; every caller here discards the returned length.
    /// </summary>
    [DllImport("ntdll.dll")]
    private static extern uint NtQuerySystemInformation(uint systemInformationClass, byte[] systemInformation, int systemInformationLength, out int returnLength);

    /// <summary>
    /// Marshalled as a Win32 BOOL so a nonzero native result becomes true.
    /// </summary>
    [DllImport("kernel32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetFirmwareType(out uint firmwareType);

    /// <summary>
    /// Immutable snapshot of virtualization-based security state, compared by value over all five
    /// properties.
    /// </summary>
    public readonly struct DeviceGuardInfo : IEquatable<DeviceGuardInfo>
    {
        public VbsAvailableSecurityPropertiesType VbsAvailableSecurityProperties { get; init; }
        public VirtualizationBasedSecurityStatusType VirtualizationBasedSecurityStatus { get; init; }
        public VbsSecurityServiceType SecurityServicesRunning { get; init; }
        public VbsSecurityServiceType SecurityServicesConfigured { get; init; }
        public CodeIntegrityPolicyEnforcementStatusType CodeIntegrityPolicyEnforcementStatus { get; init; }

        /// <summary>
        /// Only the VBS status is filled, from IsCiEnabled: true gives Running, false gives
        /// EnabledNotRunning, so Query never yields NotEnabled. The other properties keep their
        /// zero defaults (None and Off).
        /// </summary>
        public static DeviceGuardInfo Query() => new()
        {
            VirtualizationBasedSecurityStatus = IsCiEnabled() ? VirtualizationBasedSecurityStatusType.Running : VirtualizationBasedSecurityStatusType.EnabledNotRunning
        };

        /// <summary>
        /// Builds one indented line per available hardware property, then the VBS status line with
        /// any running services listed above it, then an optional code integrity line. For example,
        /// a Query result with Running status gives "VBS Status: Running", a newline and "Code
        /// Integrity Policy Enforcement Status: Disabled", because the enforcement status defaults
        /// to Off.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new();
            if (VbsAvailableSecurityProperties != VbsAvailableSecurityPropertiesType.None)
            {
                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.HypervisorSupport) != 0)
                {
                    _ = sb.Append("    Hypervisor support").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.SecureBoot) != 0)
                {
                    _ = sb.Append("    Secure Boot").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.DmaProtection) != 0)
                {
                    _ = sb.Append("    DMA Protection").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.SecureMemoryOverwrite) != 0)
                {
                    _ = sb.Append("    Secure Memory Overwrite").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.NxProtections) != 0)
                {
                    _ = sb.Append("    NX Protections").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.SmmMitigations) != 0)
                {
                    _ = sb.Append("    SMM Mitigations").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.MbecOrGmet) != 0)
                {
                    _ = sb.Append("    Mode Based Execution Control / Guest Mode Execution Trapping").Append(Environment.NewLine);
                }

                if ((VbsAvailableSecurityProperties & VbsAvailableSecurityPropertiesType.ApicVirtualization) != 0)
                {
                    _ = sb.Append("    APIC Virtualization").Append(Environment.NewLine);
                }
            }

            string result;
            // Running services are listed only in the Running case and are placed before the
            // status line.
            switch (VirtualizationBasedSecurityStatus)
            {
                case VirtualizationBasedSecurityStatusType.EnabledNotRunning:
                    result = sb.Append("VBS Status: Enabled, Not Running").ToString();
                    break;
                case VirtualizationBasedSecurityStatusType.Running:
                    if (SecurityServicesRunning != VbsSecurityServiceType.None)
                    {
                        if ((SecurityServicesRunning & VbsSecurityServiceType.CredentialGuard) != 0)
                        {
                            // Flags Credential Guard when it appears among the running services
                            // but is missing from the configured set.
                            if ((SecurityServicesConfigured & VbsSecurityServiceType.CredentialGuard) == 0)
                            {
                                _ = sb.Append("    Credential Guard running but not configured");
                            }
                            else
                            {
                                _ = sb.Append("    Credential Guard");
                            }
                            _ = sb.Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.MemoryIntegrity) != 0)
                        {
                            _ = sb.Append("    Memory Integrity (i.e. HVCI)").Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.SecureLaunch) != 0)
                        {
                            _ = sb.Append("    Secure Launch (DRTM)").Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.SmmFirmwareMeasurement) != 0)
                        {
                            _ = sb.Append("    SMM Firmware Measurement").Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.KernelStackProtection) != 0)
                        {
                            _ = sb.Append("    Kernel-mode Hardware-enforced Stack Protection").Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.KernelStackProtectionAudit) != 0)
                        {
                            _ = sb.Append("    Kernel-mode Hardware-enforced Stack Protection in Audit Mode").Append(Environment.NewLine);
                        }
                        if ((SecurityServicesRunning & VbsSecurityServiceType.HypervisorPaging) != 0)
                        {
                            _ = sb.Append("    HyperVisor Enforced Code Integrity (HVCI) running in strict paging mode").Append(Environment.NewLine);
                        }
                    }
                    result = sb.Append("VBS Status: Running").ToString();
                    break;
                default:
                    result = sb.Append("VBS Status: Not Enabled").ToString();
                    break;
            }

            // The Enforced case adds a line only when Memory Integrity is running; otherwise
            // nothing follows the VBS status line.
            switch (CodeIntegrityPolicyEnforcementStatus)
            {
                case CodeIntegrityPolicyEnforcementStatusType.Off:
                    result += Environment.NewLine + "Code Integrity Policy Enforcement Status: Disabled";
                    break;
                case CodeIntegrityPolicyEnforcementStatusType.Audit:
                    result += Environment.NewLine + "Code Integrity Policy Enforcement Status: Audit Mode";
                    break;
                case CodeIntegrityPolicyEnforcementStatusType.Enforced:
                    if ((SecurityServicesRunning & VbsSecurityServiceType.MemoryIntegrity) != 0)
                    {
                        result += Environment.NewLine + "Code Integrity Policy Enforcement Status: Memory Integrity";
                    }
                    break;
            }

            return result;
        }

        public static bool operator !=(DeviceGuardInfo left, DeviceGuardInfo right) => !(left == right);

        /// <summary>
        /// Compares every property, so two snapshots differing in any single flag are unequal.
        /// </summary>
        public static bool operator ==(DeviceGuardInfo left, DeviceGuardInfo right) => left.VbsAvailableSecurityProperties == right.VbsAvailableSecurityProperties && left.VirtualizationBasedSecurityStatus == right.VirtualizationBasedSecurityStatus && left.SecurityServicesRunning == right.SecurityServicesRunning && left.SecurityServicesConfigured == right.SecurityServicesConfigured && left.CodeIntegrityPolicyEnforcementStatus == right.CodeIntegrityPolicyEnforcementStatus;

        /// <summary>
        /// Hashes the same five properties that == compares, keeping hashing consistent with
        /// equality.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(VbsAvailableSecurityProperties, VirtualizationBasedSecurityStatus, SecurityServicesRunning, SecurityServicesConfigured, CodeIntegrityPolicyEnforcementStatus);

        public override bool Equals(object? obj) => obj is DeviceGuardInfo info && Equals(info);

        public bool Equals(DeviceGuardInfo other) => this == other;
    }

    /// <summary>
    /// Single-bit values, so several properties can be combined and tested with bitwise AND.
    /// </summary>
    [Flags]
    public enum VbsAvailableSecurityPropertiesType
    {
        None = 0,
        HypervisorSupport = 1,
        SecureBoot = 2,
        DmaProtection = 4,
        SecureMemoryOverwrite = 8,
        NxProtections = 16,
        SmmMitigations = 32,
        MbecOrGmet = 64,
        ApicVirtualization = 128
    }

    public enum VirtualizationBasedSecurityStatusType
    {
        /// <summary>
        /// NotEnabled is the zero value, so a default-constructed DeviceGuardInfo reports "VBS
        /// Status: Not Enabled".
        /// </summary>
        NotEnabled = default,
        EnabledNotRunning,
        Running
    }

    /// <summary>
    /// Single-bit flags; the same type is used for both the running and the configured service
    /// sets.
    /// </summary>
    [Flags]
    public enum VbsSecurityServiceType
    {
        None = 0,
        CredentialGuard = 1,
        MemoryIntegrity = 2,
        SecureLaunch = 4,
        SmmFirmwareMeasurement = 8,
        KernelStackProtection = 16,
        KernelStackProtectionAudit = 32,
        HypervisorPaging = 64
    }

    public enum CodeIntegrityPolicyEnforcementStatusType
    {
        /// <summary>
        /// Off is zero, so any snapshot that never sets this property prints the "Disabled" line.
        /// </summary>
        Off = 0,
        Audit,
        Enforced,
    }

    public enum SmartAppControlState
    {
        Off = 0,
        On = 1,
        Evaluation = 2,
        /// <summary>
        /// Unknown uses 255, outside the 0 to 2 range of the real states.
        /// </summary>
        Unknown = 255,
    }

    /// <summary>
    /// Three-valued view of the driver blocklist, where null in a property means "not determined".
    /// </summary>
    public readonly struct VulnerableDriverBlocklistStatus : IEquatable<VulnerableDriverBlocklistStatus>
    {
        public bool? FeatureEnabled { get; init; }
        public bool? HvciEnabled { get; init; }

        public SmartAppControlState SmartAppControl { get; init; }

        /// <summary>
        /// Running Memory Integrity or Smart App Control set to On forces true; otherwise the value
        /// is FeatureEnabled, which may be null. For example, HvciEnabled false, Smart App Control
        /// Unknown and FeatureEnabled null give null.
        /// </summary>
        public bool? IsEffectivelyEnforced => HvciEnabled == true || SmartAppControl == SmartAppControlState.On ? true : FeatureEnabled;

        public override string ToString()
        {
            // A null enforcement result prints "N/A". Otherwise the text contrasts the feature
            // setting with actual enforcement.
            if (IsEffectivelyEnforced is not null)
            {
                StringBuilder sb = new();
                if (FeatureEnabled == true)
                {
                    _ = sb.Append("Vulnerable Driver Blocklist Enabled");
                    if (IsEffectivelyEnforced == false)
                        _ = sb.Append(" but not Enforced");
                }
                else if (FeatureEnabled == false)
                {
                    _ = sb.Append("Vulnerable Driver Blocklist Disabled");
                    if (IsEffectivelyEnforced == true)
                        _ = sb.Append(" but Enforced");
                }
                else
                {
                    _ = sb.Append("Vulnerable Driver Blocklist ");
                    if (IsEffectivelyEnforced == true)
                        _ = sb.Append("Enforced");
                    else
                        _ = sb.Append("Not Enforced");
                }
                return sb.ToString();
            }
            return "Vulnerable Driver Blocklist N/A";
        }

        public static bool operator !=(VulnerableDriverBlocklistStatus left, VulnerableDriverBlocklistStatus right) => !(left == right);

        /// <summary>
        /// Also compares IsEffectivelyEnforced, although it is fully derived from the three stored
        /// properties.
        /// </summary>
        public static bool operator ==(VulnerableDriverBlocklistStatus left, VulnerableDriverBlocklistStatus right) => left.FeatureEnabled == right.FeatureEnabled && left.HvciEnabled == right.HvciEnabled && left.SmartAppControl == right.SmartAppControl && left.IsEffectivelyEnforced == right.IsEffectivelyEnforced;

        public override int GetHashCode() => HashCode.Combine(FeatureEnabled, HvciEnabled, SmartAppControl, IsEffectivelyEnforced);

        public override bool Equals(object? obj) => obj is VulnerableDriverBlocklistStatus status && Equals(status);

        public bool Equals(VulnerableDriverBlocklistStatus other) => this == other;
    }

    /// <summary>
    /// Through Query, SecurityServicesRunning stays None, so this overload gives HvciEnabled false,
    /// a null enforcement result and the text "Vulnerable Driver Blocklist N/A".
    /// </summary>
    public static VulnerableDriverBlocklistStatus GetVulnerableDriverBlocklistStatus() => GetVulnerableDriverBlocklistStatus(GetDeviceGuardInfo());

    /// <summary>
    /// HvciEnabled comes only from the Memory Integrity running flag, Smart App Control is set to
    /// Unknown and FeatureEnabled is left null. The result is therefore effectively enforced only
    /// when Memory Integrity is running, and null otherwise.
    /// </summary>
    public static VulnerableDriverBlocklistStatus GetVulnerableDriverBlocklistStatus(DeviceGuardInfo dg)
    {
        bool? hvciEnabled = (dg.SecurityServicesRunning & VbsSecurityServiceType.MemoryIntegrity) != 0;
        SmartAppControlState smartAppControl = SmartAppControlState.Unknown;

        return new VulnerableDriverBlocklistStatus
        {
            HvciEnabled = hvciEnabled,
            SmartAppControl = smartAppControl
        };
    }
}
