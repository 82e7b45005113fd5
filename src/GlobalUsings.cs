// Callers name these both bare and qualified; one type answers to both names.
global using Targetable = Core.Data.Entities.Targetable;
global using IModifierContext = Core.Types.IModifierContext;
