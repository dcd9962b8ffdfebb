namespace Lanrotec.Core
{
    /// <summary>
    /// 常用正则表达式
    /// </summary>
    public static class RegexSample
    {
        /// <summary>
        /// Every pattern is anchored with ^ and $, so it must match the whole input.
        /// </summary>
        public const string MailPattern = @"^[\w\-\.]+@[\w\-]+(\.[\w\-]+)+$";
        public const string TelephonePattern = @"^((\d{3,4}-)?\d{7,8}(-\d{1,6})?|1\d{10})$";
        public const string IDCardPattern = @"^(\d{15}|\d{17}[\dXx])$";
        public const string PostalcodePattern = @"^\d{6}$";
        public const string ChinesePattern = @"^[\u4e00-\u9fa5]+$";
        /// <summary>
        /// Checks shape only: month 13 or day 40 still match.
        /// </summary>
        public const string DateTimePattern = @"^\d{4}-\d{1,2}-\d{1,2}( \d{1,2}:\d{1,2}(:\d{1,2})?)?$";
        public const string NumberPattern = @"^-?\d+$";
        /// <summary>
        /// Leading zeros are allowed: "007" passes and "0" fails.
        /// </summary>
        public const string PositiveIntNumberPattern = @"^0*[1-9]\d*$";
        public const string PositiveIntNumberAndZeroPattern = @"^\d+$";
        public const string NegativeIntNumberPattern = @"^-0*[1-9]\d*$";
        /// <summary>
        /// Each of the four parts is 0 to 255 and has no leading zero.
        /// </summary>
        public const string IPPattern = @"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$";
        public const string ChinaTelecomTelephonePattern = @"^1(33|49|53|7[37]|8[019]|9[139])\d{8}$";
        public const string ChinaMobileTelephonePattern = @"^1(3[4-9]|4[7]|5[0-27-9]|7[8]|8[2-478]|9[8])\d{8}$";
        public const string ChinaunicomTelephonePattern = @"^1(3[0-2]|4[5]|5[56]|6[6]|7[56]|8[56])\d{8}$";
        public const string HttpDomain = @"^https?://([\w\-]+\.)+[\w\-]+(:\d+)?(/.*)?$";
        public const string SimpleDomain = @"^([\w\-]+\.)+[\w\-]+$";
    }
}
