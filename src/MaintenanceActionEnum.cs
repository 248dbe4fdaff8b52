/*
 * Maintenance action values 0 to 3, so the enum's default value is Insert.
 */
namespace RaldaNo
{
    public enum MaintenanceActionEnum
    {
        Insert = 0,
        Update = 1,
        Delete = 2,
        Select = 3,
    }
}
