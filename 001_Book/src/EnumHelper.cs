using System;

public class EnumHelper
{
    public static int GetNumberByEnum<T>(T value)
    {
        return Convert.ToInt32(value);
    }

    /// <summary>
    /// Text that is not a number gives the enum's value 0.
    /// </summary>
    public static T GetEnumbyNumber<T>(string number)
    {
        int n;
        int.TryParse(number, out n);
        return (T)Enum.ToObject(typeof(T), n);
    }
}
