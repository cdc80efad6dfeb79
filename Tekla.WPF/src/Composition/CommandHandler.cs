namespace Tekla.WPF.Composition
{
   /// <summary>
   /// A common command handler.
   /// </summary>
   public delegate void CommandHandler();

   /// <summary>
   /// A command handler with type parameter.
   /// </summary>
   public delegate void CommandHandler<in T>(T parameter); 
}
