/*
 * Wraps a stored PostgreSQL function DatabaseObject in typed accessors and builds such objects
 * from catalog rows. Build derives the object's full name from the namespace, the function name
 * and the parsed types of its non-OUT arguments. It stores each argument as a property bag through
 * MakeArgument. The Arguments getter reads those bags back by the keys name, type, mode and
 * default, so these keys must stay in step between the two sides. Privileges and owner are read
 * through shared helpers on the underlying object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ModelBuild = ZalriLio.GarvoRia.Model.Build;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

// ReSharper disable InconsistentNaming

namespace ZalriLio.GarvoRia.Postgres.Model
{
    public class Function
    {
        private readonly DatabaseObject _underlying;
        
        public Function(DatabaseObject underlying)
        {
            _underlying = underlying;
        }

        public ObjectReference Reference => _underlying.FullName;

        /// <summary>
        /// Splits the argument list off the full name that Build assembled and keeps only the
        /// function name.
        /// </summary>
        public ObjectName NameWithoutArguments => PostgresFunctionNameManipulation
            .SplitFunctionName(_underlying.FullName).functionName;
        
        /// <summary>
        /// The return type of the function, as a formatted string.
        /// </summary>
        public string ReturnType => _underlying[(PropertyName)"returnType"].AsString();
        
        public string Language => _underlying[(PropertyName)"language"].AsString();
        
        /// <summary>
        /// Nullable because Build may leave the volatility property unwritten; it passes VOLATILE
        /// to WithPropertyIfNotDefault as the default value.
        /// </summary>
        public string? Volatility => _underlying.Properties.GetValueOrDefault((PropertyName)"volatility")?.AsString();
        
        public string Text => _underlying[(PropertyName)"text"].AsString();
        
        public string? BinaryName => _underlying.Properties.GetValueOrDefault((PropertyName)"binaryName")?.AsString();
        
        /// <summary>
        /// Each element is a bag written by MakeArgument; default is read with GetValueOrDefault
        /// because MakeArgument omits that key for arguments without one.
        /// </summary>
        public Argument[] Arguments => _underlying[(PropertyName)"arguments"].AsArray()
            .Select(x => x.AsPropertyDictionary())
            .Select(x =>
            {
                var mode = x[(PropertyName)"mode"].AsString();
                var name = x[(PropertyName)"name"].AsObjectName();
                var type = x[(PropertyName)"type"].AsString();
                var default_ = x.GetValueOrDefault((PropertyName)"default")?.AsString();

                return new Argument(mode, name, type, default_);
            }).ToArray();
        
        /// <summary>
        /// FormattedType holds the same string the catalog supplied as FormattedTypeName.
        /// </summary>
        public record Argument(string Mode, ObjectName Name, string FormattedType, string? Default);
        
        public Privilege[] Privileges => _underlying.GetPrivileges();

        public string FormattedOwner => _underlying.GetFormattedOwner();

        /// <summary>
        /// Catalog input to Build; its field order differs from Argument, so positional
        /// construction must not be swapped between the two.
        /// </summary>
        public record ArgumentFromCatalog(string FormattedTypeName, string Mode, string Name, string? Default);

        public static DatabaseObject Build(
            string @namespace,
            string name,
            ArgumentFromCatalog[] arguments,
            string text,
            string formattedReturnType,
            string language,
            string? volatility,
            string? binaryName,
            string? owner,
            PrivilegeFromCatalog[]? privileges)
        {
            // OUT arguments are filtered out before the name is assembled, so a function with (IN
            // integer, OUT text) is named by its integer argument alone. Overloads that differ
            // only in OUT arguments therefore share one name.
            var fullName = PostgresFunctionNameManipulation.AssembleFunctionName(
                @namespace,
                name,
                arguments.Where(x => x.Mode != "OUT") // PostgreSQL definition of name requires only IN args columns to be considered
                    .Select(x => PostgresTypeNameParser.Parse(x.FormattedTypeName)).ToArray());
            
            // The arguments property keeps every argument, including OUT ones, even though the
            // name uses only the others.
            return ModelBuild.DbObject(PostgresObjectTypes.OTFunction, fullName)
                .WithProperty((PropertyName)"text", text.AsProperty())
                .WithProperty((PropertyName)"returnType", formattedReturnType.AsProperty())
                .WithProperty((PropertyName)"arguments", MakeArguments(arguments))
                .WithProperty((PropertyName)"language", language.AsProperty())
                .WithPropertyIfNotDefault((PropertyName)"volatility", volatility, "VOLATILE")
                .WithOptionalProperty((PropertyName)"binaryName", !String.IsNullOrWhiteSpace(binaryName), binaryName!.AsProperty())
                .WithPropertyIfNotNull((PropertyName)"owner", owner?.AsProperty())
                .WithArrayIfNotNull((PropertyName)"privileges", privileges?.Select(x => x.AsPropertyBag()).ToArray());
        }

        /// <summary>
        /// Keeps the catalog order of the arguments, which the Arguments getter returns unchanged.
        /// </summary>
        private static PropertyArray MakeArguments(ArgumentFromCatalog[] args)
        {
            return new(args.Select(MakeArgument).ToArray());
        }

        private static PropertyBag MakeArgument(ArgumentFromCatalog arg)
        {
            var dict = new Dictionary<PropertyName, Property>
            {
                { (PropertyName)"name", arg.Name.AsProperty() },
                { (PropertyName)"type", arg.FormattedTypeName.AsProperty() },
                { (PropertyName)"mode", arg.Mode.AsProperty() },
            };
            
            // An absent default is left out rather than stored as a null, so readers must treat a
            // missing key as no default.
            if (arg.Default != null)
            {
                dict.Add((PropertyName)"default", arg.Default.AsProperty());
            }

            return new PropertyBag(new PropertyDictionary(dict));
        }
    }
}
