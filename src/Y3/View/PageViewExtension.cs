/*
 * Pushes a new history entry onto a page history stack and links it to the previous entry's id and
 * stack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Y3.View {
    public static class PageViewExtension {

        public static void CreateAndPush(this Stack<PageViewController.PageHistory> item, string targetId, PageViewController.PageStack stack, Stack<PageViewController.PageHistory> diffBranch = null)
        {
            var current = (item.Count <= 0) ? null : item.Peek();

            // When a different branch is passed, its top entry becomes the previous link instead;
            // an empty stack leaves both previous fields null.
            if(diffBranch != null) {
            current = (diffBranch.Count <= 0) ? null : diffBranch.Peek();
            }
            var history = new PageViewController.PageHistory() {
                stack = stack,
                currentId = targetId,
                previousId = current == null ? null : current.currentId,
                previousStack = current == null ? null : current.stack
            };
            item.Push(history);
        }
    }
}
