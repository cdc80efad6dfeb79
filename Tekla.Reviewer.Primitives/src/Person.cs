/*
 * Describes a person by display name and email; a parameterless instance gets a fresh GUID string
 * as identifier, and neither property calls Raise.
 */
using System;

namespace Tekla.Reviewer.Primitives
{
    public class Person : Primitive
    {
        public static readonly string LibraryName = "persons";

        public Person()
            : this(Guid.NewGuid().ToString())
        {
        }

        public Person(string identifier)
            : base(identifier)
        {
        }

        public string DisplayName { get; set; }

        public string Email { get; set; }
    }
}
