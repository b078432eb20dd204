/*
 * Gathers the member elements of several XML documentation files into one dictionary keyed by
 * member name, then answers the Web API help page's lookups for controllers, actions, parameters
 * and return values from it. Each lookup builds the name the documentation file uses: "T:" plus
 * the controller type, or "M:" plus type, method and parameter types for an action. A found
 * element is flattened to one line of text by Clean. When two files document the same name, the
 * later path wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;

namespace Ixralia.Api.Areas.HelpPage
{
    /// <summary>
    /// Answers the help page's documentation from several XML documentation files
    /// (the files the compiler writes with GenerateDocumentationFile).
    /// </summary>
    public class MultiXmlDocumentationProvider : IDocumentationProvider
    {
        /// <summary>
        /// Keyed by the name attribute, e.g. "T:Ixralia.Api.BaseController"; filled once in the
        /// constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<string, XElement> members = new Dictionary<string, XElement>();

        /// <summary>
        /// Reads the given files; a file that does not exist is skipped.
        /// </summary>
        /// <param name="paths">Paths of the XML documentation files.</param>
        public MultiXmlDocumentationProvider(params string[] paths)
        {
            foreach (string path in paths.Where(File.Exists))
            {
                foreach (XElement member in XDocument.Load(path).Descendants("member"))
                {
                    string name = (string)member.Attribute("name");
                    if (name != null)
                    {
                        // Indexer assignment, so a repeated name replaces the earlier element
                        // instead of throwing.
                        members[name] = member;
                    }
                }
            }
        }

        public string GetDocumentation(HttpControllerDescriptor controllerDescriptor)
        {
            return Text(Find("T:" + TypeName(controllerDescriptor.ControllerType, false)), "summary");
        }

        public string GetDocumentation(HttpActionDescriptor actionDescriptor)
        {
            return Text(Find(actionDescriptor), "summary");
        }

        public string GetDocumentation(HttpParameterDescriptor parameterDescriptor)
        {
            XElement member = Find(parameterDescriptor.ActionDescriptor);
            // Parameter text comes from the action's param element whose name matches; null when
            // the action or that param is not documented.
            return member == null ? null : Clean(member.Elements("param")
                .FirstOrDefault(p => (string)p.Attribute("name") == parameterDescriptor.ParameterName));
        }

        public string GetResponseDocumentation(HttpActionDescriptor actionDescriptor)
        {
            return Text(Find(actionDescriptor), "returns");
        }

        /// <summary>
        /// Finds the member of an action: M:Type.Method(ParamType,...), without parentheses when it takes nothing.
        /// </summary>
        private XElement Find(HttpActionDescriptor actionDescriptor)
        {
            ReflectedHttpActionDescriptor reflected = actionDescriptor as ReflectedHttpActionDescriptor;
            // Only reflected actions carry a MethodInfo, so any other descriptor gets no
            // documentation.
            if (reflected == null)
            {
                return null;
            }
            var method = reflected.MethodInfo;
            string name = "M:" + TypeName(method.DeclaringType, false) + "." + method.Name;
            var parameters = method.GetParameters();
            if (parameters.Length > 0)
            {
                // For CopyController.Run(string id) this builds
                // "M:Ixralia.Api.Controllers.CopyController.Run(System.String)"; a method without
                // parameters keeps no parentheses.
                name += "(" + String.Join(",", parameters.Select(p => TypeName(p.ParameterType, true))) + ")";
            }
            return Find(name);
        }

        private XElement Find(string name)
        {
            XElement member;
            return members.TryGetValue(name, out member) ? member : null;
        }

        /// <summary>
        /// The name of a type as the XML documentation writes it: nested types with '.',
        /// and, in parameter lists, generic arguments in braces (ApiResult{Ixralia.Model.TO.CommonResponse}).
        /// </summary>
        private static string TypeName(Type type, bool inSignature)
        {
            if (type.IsGenericParameter)
            {
                // Generic parameters are written by position: "`0" for a type's first parameter,
                // "``0" for a method's.
                return (type.DeclaringMethod != null ? "``" : "`") + type.GenericParameterPosition;
            }
            if (type.IsByRef)
            {
                // A by-ref or out parameter gets a trailing "@", e.g. out int becomes
                // "System.Int32@".
                return TypeName(type.GetElementType(), true) + "@";
            }
            if (type.IsArray)
            {
                // Rank 1 gives "[]", rank 2 gives "[,]".
                return TypeName(type.GetElementType(), true) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            // Nested types are joined with '.', so Outer.Inner is written instead of reflection's
            // Outer+Inner.
            string name = type.IsNested ? TypeName(type.DeclaringType, false) + "." + type.Name
                : (String.IsNullOrEmpty(type.Namespace) ? "" : type.Namespace + ".") + type.Name;
            if (inSignature && type.IsGenericType)
            {
                // Type.Name of a generic type ends in an arity suffix such as "`1"; in signatures
                // it is cut off and the arguments are added in braces, while T: names keep the
                // suffix.
                int tick = name.LastIndexOf('`');
                name = (tick < 0 ? name : name.Substring(0, tick))
                    + "{" + String.Join(",", type.GetGenericArguments().Select(t => TypeName(t, true))) + "}";
            }
            return name;
        }

        private static string Text(XElement member, string tag)
        {
            return member == null ? null : Clean(member.Element(tag));
        }

        /// <summary>
        /// The text of a doc element on one line; a &lt;see cref="..."/&gt; becomes the short name it points to.
        /// </summary>
        private static string Clean(XElement element)
        {
            if (element == null)
            {
                return null;
            }
            string text = String.Concat(element.Nodes().Select(n =>
            {
                XElement e = n as XElement;
                if (e == null)
                {
                    return n is XText ? ((XText)n).Value : "";
                }
                // A reference becomes the text after its last ':' or '.', so
                // "T:Ixralia.Api.BaseController" gives "BaseController"; a langword like "null"
                // has neither, so index -1 + 1 keeps it whole. Elements without these attributes
                // give their inner text.
                string reference = (string)e.Attribute("cref") ?? (string)e.Attribute("name") ?? (string)e.Attribute("langword");
                return reference == null ? e.Value : reference.Substring(reference.LastIndexOfAny(new[] { ':', '.' }) + 1);
            }));
            // Line breaks and indentation collapse to single spaces; an element with no text
            // counts as missing.
            text = Regex.Replace(text, @"\s+", " ").Trim();
            return text.Length == 0 ? null : text;
        }
    }
}
