// The read-only properties of an object or database, by name: Database and DatabaseObject hold
// them as IReadOnlyDictionary, and PropertyDictionary implements it.
global using IPropertyDictionary = System.Collections.Generic.IReadOnlyDictionary<ZalriLio.GarvoRia.Api.Model.Properties.PropertyName, ZalriLio.GarvoRia.Api.Model.Properties.Property>;
