/*
 * Provides translation endpoints. One lists entries together with the configured languages, one
 * lists form navigation names for a version as id and name pairs, and one saves edited entries.
 * Listing builds its objects with the controller's CreateObject and AutoMapping, while saving
 * passes the request's list straight to TranslateBLL.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Ixralia.Common;
using Ixralia.Model.BO;
using Ixralia.Model.TO;
using Ixralia.Model.TO.Request;
using Ixralia.Model.TO.Response;

namespace Ixralia.Api.Controllers
{
    public class TranslateController : BaseController
    {
        #region 列表
        [HttpPost]
        public ApiResult<TranslateListResponse> QueryTranslateList([FromBody] TranslateRequest modelRequest)
        {
            TranslateListResponse response = this.CreateObject<TranslateListResponse>();
            TranslateBo translateBo = this.AutoMapping<TranslateBo>(modelRequest);
            response.List = this.mSession.TranslateBLL.GetTransLateList(translateBo);
            // Languages comes from Config.Languages rather than from the query, so each list
            // response carries the full language list.
            response.Languages = Config.Languages;
            return this.CallbackData(response);
        }
        #endregion


        #region 获取表单导航名称
        [HttpGet]
        public ApiResult<TranslateFromNavResponse> GetFormNavName(string VersionId)
        {
            // Both paging values are set to zero, and VersionId is the only filter given to the
            // navigation query.
            FormNavBO formNavBo = new FormNavBO
            {
                PageInfo = new PageInfo { PageIndex = 0, PageSize = 0 },
                VersionId = VersionId
            };
            var formNavList = this.mSession.FormNavBLL.GetList(formNavBo);
            TranslateFromNavResponse response = this.CreateObject<TranslateFromNavResponse>();
            List<KeyValue> navItems = new List<KeyValue>();
            // Each navigation entry is reduced to its Id and Name in GetList's order; an empty
            // result gives an empty List.
            foreach (var item in formNavList)
            {
                navItems.Add(new KeyValue { Id = item.Id, Name = item.Name });
            }
            response.List = navItems;
            return this.CallbackData(response);
        }
        #endregion

        #region 更新
        [HttpPost]
        public ApiResult<CommonResponse> UpTranslate([FromBody]TranslateListRequest request)
        {
            // The request's List is handed on as received, and the response reports the boolean
            // that UpdateTransLateList returns.
            bool res = mSession.TranslateBLL.UpdateTransLateList(request.List);
            return this.CallbackData(res);
        }
        #endregion

    }
}
