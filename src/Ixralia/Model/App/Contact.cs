/*
 * Chat and contact models of the app API: a message-type enum, the requests a client sends, BO
 * classes that extend those requests, and the response shapes. SaveImHistoryBO and GetImHistoryBO
 * inherit every field of their requests and add one user id each, so they carry the whole request
 * plus who it is for.
 */
using System;
using System.Collections.Generic;
using Ixralia.Model.App.Enum;

namespace Ixralia.Model.App.Enum
{
    /// <summary>聊天消息类型</summary>
    public enum ImMessageType
    {
        /// <summary>
        /// Values are set explicitly, so stored or sent numbers stay 0, 1 and 2 even if the members
        /// are reordered.
        /// </summary>
        Text = 0,
        Image = 1,
        File = 2
    }
}

namespace Ixralia.Model.App.Request.Contact
{
    /// <summary>获取联系人详情</summary>
    public class GetContactDetailRequest
    {
        /// <summary>联系人的用户Id</summary>
        public string Id { get; set; }
    }

    /// <summary>保存一条聊天记录</summary>
    public class SaveImHistoryRequest
    {
        public string ToUserId { get; set; }
        public string Content { get; set; }
        public ImMessageType MessageType { get; set; }
    }

    /// <summary>获取与一个联系人的聊天记录</summary>
    public class GetImHistoryRequest
    {
        public string ContactId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}

namespace Ixralia.Model.App.BO.Contact
{
    public class SaveImHistoryBO : Request.Contact.SaveImHistoryRequest
    {
        /// <summary>
        /// The sender. The request itself names only the recipient, in ToUserId.
        /// </summary>
        public string FromUserId { get; set; }
    }

    public class GetImHistoryBO : Request.Contact.GetImHistoryRequest
    {
        /// <summary>
        /// The user whose history with ContactId is read. The request carries only the contact.
        /// </summary>
        public string UserId { get; set; }
    }
}

namespace Ixralia.Model.App.Response.Contact
{
    /// <summary>联系人详情</summary>
    public class GetContactDetailResponse
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        /// <summary>头像的预览地址</summary>
        public string Image { get; set; }
    }

    /// <summary>聊天记录，按时间先后</summary>
    public class GetImHistoryResponse
    {
        public List<ImHistoryVO> List { get; set; }
    }

    /// <summary>一条聊天记录</summary>
    public class ImHistoryVO
    {
        public string Id { get; set; }
        public string FromUserId { get; set; }
        public string ToUserId { get; set; }
        public string Content { get; set; }
        public ImMessageType MessageType { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
