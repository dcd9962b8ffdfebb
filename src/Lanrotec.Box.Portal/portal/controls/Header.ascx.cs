/*
 * Declares a header control that holds a menus field and has an empty load handler.
 */
using Lanrotec.Box.Portal.Services;
using System;

namespace Lanrotec.Box.Portal.portal.controls {
    public class Header : ControlBase {
        protected Menus menus;

        protected void Page_Load(object sender, EventArgs e) {
        }            
    }
}
