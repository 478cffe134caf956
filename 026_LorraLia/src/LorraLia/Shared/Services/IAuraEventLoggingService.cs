/*
 * Declares a sink that accepts AuraEvents and exposes them as an observable stream; a default
 * overload builds an event from text and category.
 */
using System;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services
{
    public interface IAuraEventLoggingService
    {
        IObservable<AuraEvent> Events { get; }
        
        void LogMessage(AuraEvent auraEvent);

        public void LogMessage(string message, AuraEventCategory category)
        {
            LogMessage(new AuraEvent(message) {Text = message, Category = category});
        }
    }
}
