/*
 * Reads hardware identifiers through WMI. Each method lists the instances of one management class
 * and takes a string property from the first instance that gives a non-empty value. It disposes
 * each instance it visits and returns an empty string when no instance qualifies. The methods
 * share no state, so they can be called in any order.
 */
using System.Management;
using System.Net.NetworkInformation;

namespace Lanrotec.Core.Lic
{
public class Hardware
{
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetCPUId()
    {
        string cpuInfo = "";
ManagementClass mc = new ManagementClass(nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50798));
ManagementObjectCollection moc = mc.GetInstances();
        foreach (ManagementObject mo in moc)
        {
            // An empty result keeps the search open: if the first instance reports "" and the next
            // reports "X", the result is "X". A non-empty value is never overwritten.
            if (cpuInfo == "")
            {
cpuInfo = mo.Properties[nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50832)].Value.ToString();
            }
            mo.Dispose();
        }
        return cpuInfo.ToString();
    }
    
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetDiskId()
    {
        string diskid  = "";
ManagementClass mc = new ManagementClass(nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50858));
ManagementObjectCollection moc = mc.GetInstances();
        foreach (ManagementObject mo in moc)
        {
            if (diskid == "")
            {
                // The cast needs the property to hold a string.
                diskid = (string )mo.Properties[nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50892)].Value;
            }
            mo.Dispose();
        }
        return diskid.ToString();
    }
   [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string GetMacAddress()
    {
        string macAddress = "";
    
        ManagementClass mc = new ManagementClass(nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50906));
ManagementObjectCollection moc = mc.GetInstances();
        foreach (ManagementObject mo in moc)
        {
            // The boolean property is read only while nothing has been found yet. Instances where
            // it is false are skipped.
            if (macAddress == "" && (bool)mo[nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50976)])
            {
                macAddress = mo[nSWt1Ggbr4oUqtHFeUC.kkwCyHgVJtB0baHhZrd.NR2UqkFtaV(50998)].ToString();
            }
            mo.Dispose();
        }
        return macAddress.ToString();
    }
}
}
