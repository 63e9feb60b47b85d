/// <summary>
/// Integer status codes for audits and for booking process states.
/// </summary>
public enum AuditStatus : int
{
    Wait = 1,
    Pass = 2,
    Deny = 3,
    Other = -1,
}

public enum BookProcess : int
{
    Normal = 1,
    UserCancel = 2,
    UserUpdate = 3,
    AdminCancel = 4,
    AdminUpdate = 5,
}
