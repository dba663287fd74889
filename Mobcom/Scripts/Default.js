// Script da página do MobCom: mostra a tela indicada pelo servidor (client_session_page) e suas mensagens,
// e monta no cliente as telas do pedido a partir do pacote de dados (dft_pct_*).

var telas = ['dft_div_pggsp', 'dft_div_cpoi', 'dft_div_cppgg', 'dft_div_cppd', 'dft_div_cpil', 'dft_div_cpila', 'dft_div_teclado_letra',
    'dft_div_loading', 'dft_div_lu', 'dft_div_cmp', 'dft_div_cmc', 'dft_div_cmms', 'dft_div_cim', 'dft_div_gerar_senha', 'dft_div_cel',
    'dft_div_about', 'dft_div_aer'];
var camposItem = ['CODPROD', 'CODBARRA', 'CODGENERO', 'CODGRUPO', 'CODSUBGRUPO', 'DESCRNF', 'PERMFRACIONAR', 'PRODAUX', 'LUGAR', 'MONTAGEM',
    'QTDE', 'OBSERVACAO', 'ID', 'UNIDADE', 'PRECOVEND', 'PRECOWEB', 'EMBALAGEM', 'SEPARA_UNIDADES', 'PESAVEL', 'DATAHORA'];
var itemAtual = null, obsSelecionadas = [], indiceAlterar = -1;

//#region Geral

function elemento(id) { return document.getElementById(id); }
function valor(id) { var e = elemento(id); return e ? e.value : ''; }
function definir(id, v) { var e = elemento(id); if (e) e.value = v; }
function numero(texto) { return parseFloat(String(texto || '0').replace(/\./g, '').replace(',', '.')) || 0; }
function numeroDigitado(texto) { return parseFloat(String(texto || '0').replace(',', '.')) || 0; }
function formatar(v, casas) { return v.toFixed(casas).replace('.', ','); }

function mostrarTela(id) {
    telas.forEach(function (t) { var e = elemento(t); if (e) e.style.display = (t === id) ? 'block' : 'none'; });
}

// Lê uma tabela do pacote de dados: "CHAVE=valor<;>...<#>" para uma lista de objetos.
function lerRegistros(texto) {
    return String(texto || '').split('<#>').filter(function (r) { return r; }).map(function (r) {
        var o = {};
        r.split('<;>').forEach(function (c) { var i = c.indexOf('='); if (i > 0) o[c.substring(0, i)] = c.substring(i + 1); });
        return o;
    });
}

function produtoPorCodBarra(codBarra) {
    return lerRegistros(valor('dft_pct_cdprodutos')).filter(function (p) { return p.CODBARRA === codBarra; })[0];
}

function precoProduto(p) { return numero(valor('client_session_vende_preco_web') === 'true' ? p.PRECOWEB : p.PRECOVEND); }

// Chamado pelo ASP.NET AJAX na carga da página e depois de cada postback do UpdatePanel.
function pageLoad() {
    var tela = valor('client_session_page') || 'dft_div_lu';
    mostrarTela(tela);

    if (tela === 'dft_div_cppgg' && valor('cppgg_var_bool_monta_lista_produto') === 'true') {
        definir('cppgg_var_bool_monta_lista_produto', 'false');
        cppgg_montar_lista();
    }
    else if (tela === 'dft_div_cppgg' || tela === 'dft_div_cpil') {
        cppgg_filtrar();
    }
    if (tela === 'dft_div_cpil') cpil_mostrar();
    if (tela === 'dft_div_cmms') cms_mostrar_mapa('todos_status');
    if (tela === 'dft_div_cim') cim_mostrar_container(valor('client_session_container_visible') || 'ContainerItens');

    var mensagem = valor('dft_thread_message');
    definir('dft_thread_message', '');
    setTimeout(function () {
        if (mensagem) alert(mensagem);
        cmm_verificar_transferencia();
    }, 0);
}

if (typeof Sys === 'undefined') window.addEventListener('load', pageLoad);

//#endregion

//#region Teclado numérico, tipo de impressão, mapa e consulta

function cmc_teclar(tecla) {
    var campo = elemento('cmc_txt_codigo_mesa');
    campo.value = tecla === '' ? campo.value.slice(0, -1) : campo.value + tecla;
}

// O servidor lê o código digitado como número de pessoas só quando o teclado pergunta por ele para o pedido.
function cmc_ok() {
    sessionStorage.setItem('cmc_codigo_digitado', valor('cmc_txt_codigo_mesa'));
    definir('client_session_asking_nrpessoa', String(elemento('lblTitulo').innerText === 'NÚMERO DE PESSOAS'));
}

function cmc_tipo_impressao(tipo) {
    definir('client_session_tipo_impressao', tipo);
    ['Individual', 'Consolidada', 'Detalhada'].forEach(function (t) {
        elemento('btn' + t).className = t === tipo ? 'MobileCubeButtonMediumDest' : 'MobileCubeButtonMedium';
    });
}

function cmc_abrir_teclado(proximaTela, titulo, informacao) {
    definir('client_session_teclado_next_page', proximaTela);
    definir('cmc_txt_codigo_mesa', '');
    elemento('lblTitulo').innerText = titulo;
    elemento('lblInformacao').innerText = informacao;
    var tipoImpressao = elemento('div_tipo_impressao');
    if (tipoImpressao) tipoImpressao.style.display = 'none';
    mostrarTela('dft_div_cmc');
}

function cms_mostrar_mapa(nome) {
    ['todos_status', 'disponivel', 'ocupada', 'cobranca', 'ociosa'].forEach(function (n) {
        elemento('cms_mapa_' + n).style.display = n === nome ? 'block' : 'none';
        elemento('cms_btn_mapa_mesa_' + n).className = n === nome ? 'MobileCubeButtonMediumDest' : 'MobileCubeButtonMedium';
    });
}

function cim_mostrar_container(id) {
    definir('client_session_container_visible', id);
    elemento('ContainerItens').style.display = id === 'ContainerItens' ? '' : 'none';
    elemento('ContainerItensAuxiliares').style.display = id === 'ContainerItens' ? 'none' : '';
}

//#endregion

//#region Gerar senha e comandas vinculadas

function cmp_gerar_senha() { cmc_abrir_teclado('dft_div_gs', 'GERAR SENHA', 'Informe a mesa:'); }

function cmm_vincular_comanda() { cmc_abrir_teclado('dft_div_vc', 'VINCULAR COMANDA', 'Informe a comanda:'); }

function cmm_verificar_transferencia() {
    var mesa = valor('dft_thread_cod_mesa_transferida');
    if (!mesa) return;
    var comanda = sessionStorage.getItem('cmc_codigo_digitado') || valor('dft_thread_cod_comanda_transferida');
    definir('dft_thread_cod_mesa_transferida', '');
    definir('dft_thread_cod_comanda_transferida', '');

    if (confirm('A comanda ' + comanda + ' está vinculada a outra mesa sem itens. Deseja transferi-la para a mesa ' + mesa + '?')) {
        PageMethods.TransferirComanda(parseInt(mesa, 10), parseInt(comanda, 10), function (retorno) {
            if (retorno) alert(retorno);
            definir('dft_thread_cod_mesa_atual', mesa);
            elemento('cmm_btn_CarregarComandasLigadasMesa').click();
        }, function (erro) { alert(erro.get_message()); });
    }
}

function cms_div_comadas_vinculadas_mesa_onclick(codComanda) {
    if (confirm('Remover a comanda ' + codComanda + ' da mesa?')) {
        definir('CodComandaParaRemover', codComanda);
        elemento('cmm_btn_RemoverMesaDaComanda').click();
    }
}

//#endregion

//#region Produtos: lista, pesquisa e navegação

function cppgg_montar_lista() {
    var container = elemento('cppgg_div_produtos'), letras = [], exibePreco = valor('client_session_exibe_preco_venda') === 'true';
    container.innerHTML = '';

    lerRegistros(valor('dft_pct_cdprodutos')).forEach(function (p, i) {
        var letra = p.DESCRNF.charAt(0).toLowerCase();
        if (!/[a-z]/.test(letra)) letra = '#';
        if (letras.indexOf(letra) < 0) {
            letras.push(letra);
            var divLetra = document.createElement('div');
            divLetra.id = 'cppgg_pesq_letra_' + letra;
            divLetra.className = 'DivDetalhe';
            divLetra.innerHTML = '<span class="AppNameLabel">' + letra.toUpperCase() + '</span>';
            divLetra.onclick = CarregarTecladoPesquisaByLetra;
            container.appendChild(divLetra);
        }

        var div = document.createElement('div');
        div.id = 'cppgg_div_produto_id_' + i + '_codbarra_' + p.CODBARRA + '_idx_0_frac_' + p.PERMFRACIONAR;
        div.className = 'DivMenuButtonProduto';
        div.setAttribute('onclick', "cppgg_btn_produto_onclick('" + div.id + "')");
        div.innerHTML = '<span class="MobileMenuButtonProduto">' + p.DESCRNF + '</span><br /><span class="MobileLabelMenorBlue">' + p.CODBARRA +
            '</span> <span class="MobileLabelMenor">' + p.UNIDADE + (exibePreco ? ' R$ ' + formatar(precoProduto(p), 2) : '') + '</span>';
        container.appendChild(div);
    });

    definir('cppgg_var_lst_letras_adicionadas', letras.join('<#>') + '<#>');
    cppgg_filtrar();
}

// Mostra os produtos que atendem à pesquisa, ao gênero/grupo/subgrupo escolhido e, numa montagem, os fracionáveis.
function cppgg_filtrar() {
    var texto = valor('cppgg_txt_pesquisa_produto').toUpperCase(), genero = valor('cppgg_var_int_codgen'), grupo = valor('cppgg_var_int_codgrp'),
        subgrupo = valor('cppgg_var_int_subgrupo'), montando = valor('cppgg_var_bool_montando') === 'true', visiveis = 0, letra = null, letraVisivel = false;
    var produtos = lerRegistros(valor('dft_pct_cdprodutos'));

    Array.prototype.forEach.call(elemento('cppgg_div_produtos').children, function (div) {
        if (div.id.indexOf('cppgg_pesq_letra_') === 0) {
            if (letra) letra.style.display = letraVisivel ? '' : 'none';
            letra = div;
            letraVisivel = false;
            return;
        }
        var codBarra = div.id.split('_codbarra_')[1].split('_idx_')[0];
        var p = produtos.filter(function (x) { return x.CODBARRA === codBarra; })[0];
        var ok = p && (!texto || p.DESCRNF.indexOf(texto) >= 0 || p.CODBARRA === texto) &&
            (!genero || genero === '0' || p.CODGENERO === genero) && (!grupo || grupo === '0' || p.CODGRUPO === grupo) &&
            (!subgrupo || subgrupo === '0' || p.CODSUBGRUPO === subgrupo) && (!montando || p.PERMFRACIONAR === 'true');
        div.style.display = ok ? '' : 'none';
        if (ok) { visiveis++; letraVisivel = true; }
    });
    if (letra) letra.style.display = letraVisivel ? '' : 'none';

    elemento('cppgg_lbl_itens_count').innerText = 'Registros: ' + visiveis;
    elemento('cppgg_btn_concluir_montagem').style.display = montando ? '' : 'none';
    cpil_atualizar_contadores();
}

function CarregarTecladoPesquisaByLetra() {
    var teclado = elemento('dft_div_teclado_letra');
    teclado.innerHTML = '';
    valor('cppgg_var_lst_letras_adicionadas').split('<#>').filter(function (l) { return l; }).forEach(function (l) {
        var botao = document.createElement('input');
        botao.type = 'button';
        botao.value = l.toUpperCase();
        botao.className = 'MobileCubeButtonMedium';
        botao.onclick = function () {
            mostrarTela('dft_div_cppgg');
            var divLetra = elemento('cppgg_pesq_letra_' + l);
            if (divLetra) divLetra.scrollIntoView();
        };
        teclado.appendChild(botao);
    });
    mostrarTela('dft_div_teclado_letra');
}

// Navegação: gêneros, depois os grupos do gênero, depois os subgrupos do grupo.
function pggsp_mostrar(genero, grupo) {
    var container = elemento('pggsp_div_container'), opcoes = [{ texto: 'TODOS', acao: function () { pggsp_filtrar(genero, grupo, 0); } }];

    if (!genero) {
        lerRegistros(valor('dft_pct_cdgeneros')).forEach(function (g) { opcoes.push({ texto: g.DESCRICAO, acao: function () { pggsp_mostrar(g.CODGENERO, 0); } }); });
    }
    else if (!grupo) {
        lerRegistros(valor('dft_pct_cdgrupos')).filter(function (g) { return g.CODGENERO === genero; })
            .forEach(function (g) { opcoes.push({ texto: g.GRUPO, acao: function () { pggsp_mostrar(genero, g.CODGRUPO); } }); });
    }
    else {
        lerRegistros(valor('dft_pct_cdsubgrupos')).filter(function (s) { return s.CODGENERO === genero && s.CODGRUPO === grupo; })
            .forEach(function (s) { opcoes.push({ texto: s.DESCRICAO, acao: function () { pggsp_filtrar(genero, grupo, s.CODSUBGRUPO); } }); });
    }

    container.innerHTML = '';
    opcoes.forEach(function (o) {
        var botao = document.createElement('input');
        botao.type = 'button';
        botao.value = o.texto;
        botao.className = 'MobileMenuButton';
        botao.onclick = o.acao;
        container.appendChild(botao);
    });
    mostrarTela('dft_div_pggsp');
}

function pggsp_filtrar(genero, grupo, subgrupo) {
    definir('cppgg_var_int_codgen', genero || 0);
    definir('cppgg_var_int_codgrp', grupo || 0);
    definir('cppgg_var_int_subgrupo', subgrupo || 0);
    definir('cppgg_txt_pesquisa_produto', '');
    mostrarTela('dft_div_cppgg');
    cppgg_filtrar();
}

//#endregion

//#region Produto escolhido: quantidade, lugar, montagem e observações

function cppgg_btn_produto_onclick(divId) {
    var p = produtoPorCodBarra(divId.split('_codbarra_')[1].split('_idx_')[0]), montando = valor('cppgg_var_bool_montando') === 'true';
    itemAtual = {};
    camposItem.forEach(function (c) { itemAtual[c] = p[c] || ''; });

    elemento('cppd_lbl_produto').innerText = p.DESCRNF;
    definir('cppd_txt_qtde_produto', montando ? valor('cppgg_var_str_qtdemontagemitem') : '1');
    definir('cppd_var_bool_prodpermfrac', p.PERMFRACIONAR);
    elemento('cppd_txt_qtde_produto').disabled = montando;
    elemento('cppd_btn_montar').style.display = (p.PERMFRACIONAR === 'true' && !montando) ? '' : 'none';
    mostrarTela('dft_div_cppd');
}

// Confirma quantidade e lugar; "montar" começa uma montagem de produtos fracionáveis que dividem a quantidade.
function cppd_confirmar(montar) {
    var qtde = numeroDigitado(valor('cppd_txt_qtde_produto')), lugar = parseInt(valor('cppd_txt_lugar_produto'), 10) || 1;
    if (qtde <= 0) { alert('Quantidade inválida'); return; }

    if (montar) {
        definir('cppgg_var_bool_montando', 'true');
        definir('cppgg_var_int_nrMontagens', (parseInt(valor('cppgg_var_int_nrMontagens'), 10) || 0) + 1);
        definir('cppgg_var_str_qtdemontagemitem', formatar(qtde, 3));
    }
    itemAtual.MONTAGEM = valor('cppgg_var_bool_montando') === 'true' ? valor('cppgg_var_int_nrMontagens') : '0';
    itemAtual.QTDE = formatar(qtde, 3);
    itemAtual.LUGAR = lugar;
    cpoi_abrir();
}

function cpoi_abrir() {
    var grupo = lerRegistros(valor('dft_pct_cdgrupos')).filter(function (g) { return g.CODGENERO === itemAtual.CODGENERO && g.CODGRUPO === itemAtual.CODGRUPO; })[0];
    var doGrupo = lerRegistros(valor('dft_pct_cdobsprod_grupo')).filter(function (o) { return grupo && o.IDGRUPO === grupo.IDGRUPO; })
        .map(function (o) { return o.CODOBSPROD; });

    obsSelecionadas = [];
    definir('cpoi_txt_observacao_item', '');
    valor('cpoi_var_lst_observacao_ids').split('<#>').filter(function (d) { return d; }).forEach(function (divId) {
        var div = elemento(divId), botao = elemento(divId.replace('cpoi_div_', 'cpoi_btn_'));
        if (div) div.style.display = (!doGrupo.length || doGrupo.indexOf(divId.split('_codobsprod_')[1]) >= 0) ? '' : 'none';
        if (botao) botao.className = 'MobileMenuButton';
    });
    mostrarTela('dft_div_cpoi');
}

function cpoi_adicionar_obs(botaoId) {
    var divId = botaoId.replace('cpoi_btn_', 'cpoi_div_'), i = obsSelecionadas.indexOf(divId);
    if (i >= 0) obsSelecionadas.splice(i, 1); else obsSelecionadas.push(divId);
    elemento(botaoId).className = i >= 0 ? 'MobileMenuButton' : 'MobileMenuButtonDest';
}

function cpoi_confirmar() {
    var obs = obsSelecionadas.map(function (d) { return d + '<=>' + elemento(d.replace('cpoi_div_', 'cpoi_btn_')).value; });
    var digitada = valor('cpoi_txt_observacao_item').trim();
    if (digitada && elemento('cpoi_txt_observacao_item').style.display !== 'none') obs.push('digitada<=>' + digitada);

    var agora = new Date(), dois = function (n) { return (n < 10 ? '0' : '') + n; };
    itemAtual.OBSERVACAO = obs.join('<;;>');
    itemAtual.DATAHORA = dois(agora.getDate()) + '/' + dois(agora.getMonth() + 1) + '/' + agora.getFullYear() + ' ' +
        dois(agora.getHours()) + ':' + dois(agora.getMinutes()) + ':' + dois(agora.getSeconds());

    var itens = cpil_itens();
    itemAtual.ID = itens.length;
    itens.push(itemAtual);
    cpil_gravar(itens);

    if (valor('cppgg_var_bool_montando') === 'true') {
        mostrarTela('dft_div_cppgg');
        cppgg_filtrar();
    }
    else {
        cpil_mostrar();
    }
}

// Divide a quantidade da montagem entre as suas partes (a última fica com o resto).
function cppgg_concluir_montagem() {
    var montagem = valor('cppgg_var_int_nrMontagens'), total = numero(valor('cppgg_var_str_qtdemontagemitem')), itens = cpil_itens();
    var partes = itens.filter(function (i) { return i.MONTAGEM === montagem; }), parte = Math.floor(total / partes.length * 1000) / 1000;
    partes.forEach(function (i, n) { i.QTDE = formatar(n === partes.length - 1 ? total - parte * (partes.length - 1) : parte, 3); });
    cpil_gravar(itens);
    definir('cppgg_var_bool_montando', 'false');
    cppgg_filtrar();
    cpil_mostrar();
}

//#endregion

//#region Lista de itens do pedido

function cpil_itens() { return lerRegistros(valor('cppgg_var_pedido_lista_item')); }

function cpil_gravar(itens) {
    definir('cppgg_var_pedido_lista_item', itens.map(function (i) {
        return camposItem.map(function (c) { return c + '=' + (i[c] === undefined ? '' : i[c]); }).join('<;>') + '<;>';
    }).join('<#>') + (itens.length ? '<#>' : ''));
    cpil_atualizar_contadores();
}

function cpil_atualizar_contadores() {
    var texto = 'Pedido: ' + cpil_itens().length;
    ['cppgg_lbl_pedido_itens_count', 'pggsp_lbl_pedido_itens_count'].forEach(function (id) { var e = elemento(id); if (e) e.innerText = texto; });
}

function cpil_total() {
    return cpil_itens().reduce(function (t, i) { return t + numero(i.QTDE) * precoProduto(i); }, 0);
}

function cpil_mostrar() {
    var container = elemento('cpil_div_produtos'), exibePreco = valor('client_session_exibe_preco_venda') === 'true';
    container.innerHTML = '';
    cpil_itens().forEach(function (i, n) {
        var div = document.createElement('div');
        div.className = 'DivMenuButtonProduto';
        div.onclick = function () { cpila_abrir(n); };
        div.innerHTML = '<span class="MobileMenuButtonProduto">' + i.DESCRNF + '</span><br /><span class="MobileLabelMenor">Qtde: ' + i.QTDE +
            ' Lugar: ' + i.LUGAR + (i.MONTAGEM !== '0' ? ' Montagem: ' + i.MONTAGEM : '') + (exibePreco ? ' R$ ' + formatar(numero(i.QTDE) * precoProduto(i), 2) : '') +
            '</span><br /><span class="MobileLabelMenorBlue">' + i.OBSERVACAO.split('<;;>').map(function (o) { return o.split('<=>')[1] || ''; }).join(', ') + '</span>';
        container.appendChild(div);
    });
    if (exibePreco) {
        var total = document.createElement('div');
        total.className = 'Cabecalho';
        total.innerText = 'Total do pedido: R$ ' + formatar(cpil_total(), 2);
        container.appendChild(total);
    }
    cpil_atualizar_contadores();
    mostrarTela('dft_div_cpil');
}

function cpila_abrir(indice) {
    var item = cpil_itens()[indice];
    indiceAlterar = indice;
    definir('cpila_txt_qtde_produto', item.QTDE);
    definir('cpila_txt_lugar_produto', item.LUGAR);
    mostrarTela('dft_div_cpila');
}

function cpila_confirmar() {
    var itens = cpil_itens(), qtde = numeroDigitado(valor('cpila_txt_qtde_produto'));
    if (qtde <= 0) { alert('Quantidade inválida'); return; }
    itens[indiceAlterar].QTDE = formatar(qtde, 3);
    itens[indiceAlterar].LUGAR = parseInt(valor('cpila_txt_lugar_produto'), 10) || 1;
    cpil_gravar(itens);
    cpil_mostrar();
}

function cpila_remover() {
    var itens = cpil_itens();
    itens.splice(indiceAlterar, 1);
    cpil_gravar(itens);
    cpil_mostrar();
}

// Avisa quando o total da comanda mais o pedido passa o limite da comanda.
function cpil_confirmar_envio() {
    if (!cpil_itens().length) { alert('Nenhum item no pedido.'); return false; }
    var limite = numero(valor('VlrLimiteComanda')), total = numero(valor('VlrComandaTotal')) + cpil_total();
    if (limite > 0 && total > limite) {
        return confirm('O total da comanda com este pedido (R$ ' + formatar(total, 2) + ') passa o limite de R$ ' + formatar(limite, 2) + '. Enviar mesmo assim?');
    }
    return true;
}

//#endregion
