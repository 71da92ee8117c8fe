/*
 * Lists kinds of configuration item: section, collection, element, method, attribute.
 */
namespace AppcmdUI
{
    public enum ClassType { Section, Collection, Element, Method, Attribute };
}
