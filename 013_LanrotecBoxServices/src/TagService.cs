using Lanrotec.Core.Ajax;
using Lanrotec.Box.Core;
using Lanrotec.Box.Data;
using System.Collections.Generic;
using System;

namespace Lanrotec.Box.Services
{
    public class TagService : ServiceBase
    {
        public static ActionResult Delete()
        {
            // The Tag is bound from the request before the operation runs, so the delete callback
            // only acts on what was posted.
            var model = context.Model<Tag>();
            return OperateResult(state =>
            {
                DeleteModel(model);
            });
        }

        static ActionResult UpdateCount(Tag tag)
        {
            return null;
        }

        public static ActionResult Save()
        {
            var model = context.Model<Tag>();

            return OperateResult(state =>
            {
                EditModel(model);
            });
        }

        static ActionResult Update(Tag tag)
        {
            return null;
        }

        public static void AddFileCount(IEnumerable<string> tags, int fileCount)
        {
        }

        private static IEnumerable<string> SplitTags(string tags)
        {
            List<string> tagArray = new List<string>();
            // Splits on space, comma, '|', '+' and the full-width comma '，', so tags typed with
            // either comma separate; RemoveEmptyEntries drops blanks from runs like "a,,b".
            // Duplicates are kept and entries are not trimmed. A null input throws.
            string[] arrTags = tags.Split(new[] { ' ', ',', '|', '+', '，' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arrTags.Length; i++)
            {
                tagArray.Add(arrTags[i]);
            }
            return tagArray;
        }

        public static ActionResult Init()
        {
            // Looks up the user by the signed-in user's ID, so this needs an authenticated
            // session.
            var info = Integration.User.FindUser(Login.UserID);
            return Result(info);
        }

        public static PageResult PageData()
        {
            return PageResult(() =>
            {
                return null;
            });
        }

        public static PageResult PageData0()
        {
            var tag = context.Model<Tag>();
            return PageResult(state =>
            {
                return null;
            });
        }

        public static ActionResult GetRecommend()
        {
            return null;
        }
    }
}
