namespace Lanlavel.Base.Errors {}
