/*
 * Wraps a cloud translator together with the HTTP service and extra data it needs, and exposes the
 * latest result as an observable property so bound views update when a translation finishes.
 */
using CapCap.Enums;
using CapCap.Contracts.Model;
using CapCap.Contracts.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace CapCap.Models {
    public partial class CloudTranslatorClient : ObservableObject,IDisposable {
        private readonly IHttpClinetService _httpClinetService;
        private readonly ICloudTranslator _translator;
        private readonly object _extraData;

        [ObservableProperty]
        private string? translatedText;

        public CloudTranslatorClient(IHttpClinetService httpClinetService, ICloudTranslator translator, object extraData) {
            this._httpClinetService = httpClinetService;
            this._translator = translator;
            this._extraData = extraData;
        }

        public async Task TranslateAsync(string originalText) {
            // If the translator throws, the exception reaches the caller and TranslatedText keeps
            // its previous value.
            TranslatedText = await _translator.TranslateAsync(_httpClinetService, originalText, _extraData);
        }

        public void Dispose() {
            if (_translator is IDisposable disposable) disposable.Dispose();
        }
    }
}
