namespace Ixralia.Model.SSOLib.Configuration
{
    /// <summary>Pages of the cloud IAM, under its base URL (setting IAMUrl)</summary>
    public static class SSOPath
    {
        /// <summary>忘记密码</summary>
        public const string ForgetPassword = "/password/forget";
        /// <summary>账户管理</summary>
        public const string Account = "/account";
    }
}
