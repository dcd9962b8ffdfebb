/*
 * Holds a slide's URL, summary and title as plain public fields.
 */
namespace Lanrotec.Box.Portal.portal.controls
{
   public class IndexSlide
    {
       public string Url;

       public string Summary;

       public string Title;

    }
}
